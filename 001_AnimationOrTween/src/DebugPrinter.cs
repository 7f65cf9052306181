/*
 * Logs the receiving object's name on each OnClick call.
 */
using UnityEngine;

public class DebugPrinter : MonoBehaviour {
	public void OnClick() {
		Debug.Log("OnClick received by " + this.name);
	}
}
