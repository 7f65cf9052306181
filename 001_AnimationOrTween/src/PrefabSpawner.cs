using UnityEngine;

/// <summary>
/// This class instantiates a prefab (compatible with NGUI objects) at
/// the given parent Transform location.  It lets you reference the thing
/// you made with the prefab so you can activate/deactivate it without
/// instantiating and destroying it.
/// 
/// This obj can be a child of the parentTransform, allowing it to move with it.
/// This will not cause problems with UI Anchors like instantiating will.
/// </summary>
public class PrefabSpawner : MonoBehaviour 
{
	public Transform parentTransform;
	public GameObject prefab;
	private GameObject obj;
	
	/// <summary>
	/// Built in Awake so that Spawn and Destroy from other objects' Start find the instance ready.
	/// </summary>
	public void Awake()
	{
		if(parentTransform != null && prefab != null)
		{
			// If the prefab is not a GameObject, the "as" cast yields null and the next line
			// throws.
			obj = Instantiate(prefab, parentTransform.position, parentTransform.rotation) as GameObject;
			obj.transform.parent = parentTransform;
			// It starts hidden, so only Spawn shows it.
			obj.SetActiveRecursively(false);
		}	
	}
	
	public void Spawn()
	{
		if(obj != null)
		{
			obj.SetActiveRecursively(true);
		}	
	}
	
	/// <summary>
	/// This only deactivates the object; the instance is kept for the next Spawn.
	/// </summary>
	public void Destroy()
	{
		if(obj != null)
		{
			obj.SetActiveRecursively(false);
		}
	}
}
