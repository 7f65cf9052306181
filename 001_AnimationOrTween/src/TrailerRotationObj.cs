/*
 * In play or on the main menu, each physics step turns this object to face directly away from
 * target. When that direction is nearly level and not too sideways, it also copies
 * rotationTarget's roll.
 */
using UnityEngine;

public class TrailerRotationObj : MonoBehaviour 
{
	public Transform target;
	public Transform rotationTarget;
	
	void FixedUpdate()
	{
		if(GameManager.IsPlayingGame || GameManager.CurrFrameState == GameManager.GameState.MAIN_MENU)
		{
			Vector3 dir = (target.position - transform.position ).normalized;
			dir *= -1.0f;
			transform.forward = dir;
			
			if(dir.x < 0.9f && dir.x > -0.9f && dir.y < 0.1f && dir.y > -0.2f)
			{
				Vector3 rot = transform.eulerAngles;
				rot.z = rotationTarget.eulerAngles.z;
				transform.eulerAngles = rot;
			}
		}
	}
}
