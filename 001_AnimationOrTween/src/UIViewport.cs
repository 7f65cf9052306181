using UnityEngine;

/// <summary>
/// Attaching this script to a child of the camera will allow you to specify a source camera and then
/// make this camera's viewport rectangle be the screen-space rectangle of the target.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 topLeftScreen = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 bottomRightScreen = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			// Screen-space y grows upward, so bottom-right's y is the lower edge and top-left
			// minus bottom-right is the height. Dividing by screen size gives 0..1 viewport units.
			Rect rect = new Rect(topLeftScreen.x / Screen.width, bottomRightScreen.y / Screen.height,
				(bottomRightScreen.x - topLeftScreen.x) / Screen.width, (topLeftScreen.y - bottomRightScreen.y) / Screen.height);
			
			// Ortho size follows the rect's share of the screen. With fullSize 1 and a rect half
			// the screen tall, the size is 0.5.
			float size = fullSize * rect.height;

			// Assign only on change, since this runs every frame and also in edit mode.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
