using UnityEngine;

/// <summary>
/// This script quickly enables or disables rendering
/// for any UI object with a UIWidget component.
/// </summary>
public class RenderHandler : MonoBehaviour {
	
	public Collider myCollider;
	
	private UIWidget[] allWidgets;
	
	// Use this for initialization
	void Start () {
		// Collected once in Start; widgets added as children later are not toggled.
		allWidgets = this.gameObject.GetComponentsInChildren<UIWidget>();	
	}
	
	public void RenderEnable()
	{		
		// Calling this before Start has run throws, because the array is still null.
		foreach(UIWidget uiWidget in allWidgets)
		{
			uiWidget.enabled = true;
			
			// Colliders are switched along with the widgets so that hidden widgets cannot be
			// touched.
			if(uiWidget.collider) {
				uiWidget.collider.enabled = true;
			}
		}
		
		if(myCollider) {
			myCollider.enabled = true;
		}
	}
	
	public void RenderDisable()
	{		
		foreach(UIWidget uiWidget in allWidgets)
		{
			uiWidget.enabled = false;
			
			if(uiWidget.collider) {
				uiWidget.collider.enabled = false;
			}			
		}	
		
		if(myCollider) {
			myCollider.enabled = false;
		}
	}
}
