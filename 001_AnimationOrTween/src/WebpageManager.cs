/*
 * Each public method opens one fixed web address with Application.OpenURL, so UI buttons can link
 * out to those pages.
 */
using UnityEngine;

public class WebpageManager : MonoBehaviour
{
	public void Tos()
	{
		Application.OpenURL("http://www.syvaza.com/terms");
	}
	
	public void Privacy()
	{
		Application.OpenURL ("http://www.syvaza.com/privacy");
	}
	
	public void AdChoices()
	{
		Application.OpenURL ("http://www.syvaza.com/adchoices");
	}
	
	public void Brinono()
	{
		Application.OpenURL ("http://www.kumagames.com/terms.html");
	}
}
