/*
 * Turns the object by angularVelocity degrees per second, scaled by frame time.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
	public Vector3 angularVelocity;
	
	void Update() {
        transform.Rotate(Time.deltaTime * angularVelocity);
    }
}
