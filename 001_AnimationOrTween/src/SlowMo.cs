/*
 * Eases Time.timeScale from 1 to slowMoTime over slowDownDuration, then back over speedUpDuration,
 * measured in real time since the scaled clock itself slows.
 */
using UnityEngine;

public class SlowMo : MonoBehaviour {

	public float slowMoTime;
	public float slowDownDuration;
	public float speedUpDuration;
	bool isInSlowMo = false;
	float slowMoStart;
	
	public void StartSlowMo() {
		isInSlowMo = true;
		slowMoStart = Time.realtimeSinceStartup;
	}
	
	void Update() {
		if(!isInSlowMo)
			return;
		
		float realtimeSinceSlowMo = Time.realtimeSinceStartup - slowMoStart;
		float totalDuration = slowDownDuration + speedUpDuration;
		
		if(realtimeSinceSlowMo <= slowDownDuration) {
			float pct = realtimeSinceSlowMo / slowDownDuration;
			Time.timeScale = Mathf.Lerp(1f, slowMoTime, pct);
		}
		else if(realtimeSinceSlowMo < totalDuration) {
			// Example: with slowMoTime 0.2 and speedUpDuration 1, half a second into the speed-up
			// pct is 0.5 and timeScale is 0.6.
			float pct = (realtimeSinceSlowMo - slowDownDuration) / speedUpDuration;
			Time.timeScale = Mathf.Lerp(slowMoTime, 1f, pct);
		}
		else {
			isInSlowMo = false;
			Time.timeScale = 1f;			
		}
	}
}
