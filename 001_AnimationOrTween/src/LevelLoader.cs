using UnityEngine;
using System.Collections;

/// <summary>
/// The purpose of this script is to load the main level without having to do work 
/// in the Startup Scene.  This script can be removed so long as the Main can
/// be loaded directly.
/// </summary>
public class LevelLoader : MonoBehaviour 
{
	/// <summary>
	/// The load runs as a coroutine so it starts from the startup scene's first frame.
	/// </summary>
	private void Start()
	{
		StartCoroutine(Load());
	}
	
	private IEnumerator Load()
	{
		// The scene name must match a scene in the build settings.
		yield return Application.LoadLevelAsync("IRT_01");
	}
}
