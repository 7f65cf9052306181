using UnityEngine;

/// <summary>
/// This script allows an object to follow the rotation
/// of its parent in 3D space.  Simply drag said parent
/// obj into this scripts empty parentObj variable in 
/// the editor.
/// 
/// Script must be placed on the child, not the parent.
/// </summary>
public class RotationHelper : MonoBehaviour {

	public Transform parentObj;
	// Update is called once per frame
	void Update () {
		// With no parent set, it adopts the transform parent and starts copying one frame later.
		if(parentObj)
			this.transform.rotation = parentObj.rotation;
		else
			parentObj = this.transform.parent;
	}
}
