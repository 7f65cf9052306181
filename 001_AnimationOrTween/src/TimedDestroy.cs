using UnityEngine;

/// <summary>
/// This script is on the coin/gem/obstacle explosion that
/// appears when the player hits that coin/gem/obstacle.
/// 
/// It simply returns that object to the pool after a predefined delay.
/// </summary>
public class TimedDestroy : MonoBehaviour {

	public float DestroyDelay = 0.5f;
	float time;

	
	/// <summary>
	/// Time is reset on every activation, so pooled reuse starts a new delay.
	/// </summary>
	void OnEnable () {
		time = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// Uses scaled time, so slow motion lengthens the visible life of the effect.
		if(Time.time - time > DestroyDelay) {
			this.gameObject.SetActiveRecursively(false);
		}
	}
}
