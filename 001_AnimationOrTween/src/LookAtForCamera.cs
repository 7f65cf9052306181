/*
 * Drives the follow camera. Each frame it aims at a smoothed copy of the target and eases its
 * height toward a fixed offset above it. It cross-fades the truck camera's animation clips for
 * blends and boosts. After death it stops smoothing and aims straight at the target.
 */
using UnityEngine;

public class LookAtForCamera : MonoBehaviour {
	
	public GameObject truckCamera;
	public float blendSpeed;
	public float cameraHeight;
	public Transform target;

	public Vector3 targetLerpAmount;
	public float yLerpAmount = 0.15f;
	
	Vector3 lerpingTarget;
	
	bool onlyOnce;
	
	void Start()
	{
		truckCamera.animation.Play ("Camera - A");
		lerpingTarget = target.position;
		onlyOnce = false;
	}

	// Update is called once per frame
	void Update () {
		if(GameManager.Died)
		{
			transform.LookAt(target.position);
			return;
		}
		
		// Each axis closes its own fraction of the remaining gap per frame, so the lag depends on
		// frame rate; with 0.1, a 10-unit gap becomes 9.
		lerpingTarget.x = Mathf.Lerp(lerpingTarget.x, target.position.x, targetLerpAmount.x);
		lerpingTarget.y = Mathf.Lerp(lerpingTarget.y, target.position.y, targetLerpAmount.y);
		lerpingTarget.z = Mathf.Lerp(lerpingTarget.z, target.position.z, targetLerpAmount.z);
		
		transform.LookAt(lerpingTarget);
		
		float newYPos = target.position.y + cameraHeight;
		
		Vector3 newPos = transform.position;
		newPos.y = Mathf.Lerp(newPos.y, newYPos, yLerpAmount);
		
		transform.position = newPos;
		
		if(GameManager.IsPlayingGame)
		{
			
			if(GameManager.TruckObj.IsBoosting)
			{
				// While boosting, the enter cross-fade is requested every frame. onlyOnce records
				// that a boost was seen, so the exit cross-fade plays once, on the first frame
				// without a boost.
				if(!onlyOnce)
				{
					
					onlyOnce = true;	
				}
				BoostEnter();
			}
			else
			{
				
				if(onlyOnce)
				{
					BoostExit();
					onlyOnce = false;
				}
			}
		}
	}
	
	public void Blend()
	{
		// blendSpeed is passed as the fade length in seconds.
		truckCamera.animation.CrossFade("Camera - A to B", blendSpeed);
	}
	
	public void BlendBack()
	{
		truckCamera.animation.CrossFade("Camera - A", blendSpeed);
	}
	
	public void BoostEnter()
	{
		truckCamera.animation.CrossFade("Camera - Boost Enter", 0.2f);
	}
	
	public void BoostExit()
	{
		truckCamera.animation.CrossFade("Camera - B", 0.5f);
	}
}
