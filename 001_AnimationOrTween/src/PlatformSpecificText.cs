using UnityEngine;

/// <summary>
/// This script sets any UILabel on the same GameObject to its platform text.  This allows
/// each game object to be cloned and its text set to a different value for each platform.
/// </summary>
public class PlatformSpecificText : MonoBehaviour 
{
	public string iPhoneText;
	public string androidText;
	public string windowsText;
	
	// Use this for initialization
	void Start ()
	{
		UILabel label = GetComponent<UILabel>();
		if(label != null)
		{
			// Every platform shows androidText; the iPhone and Windows fields are never read.
			label.text = androidText;	
		}
	}
}
