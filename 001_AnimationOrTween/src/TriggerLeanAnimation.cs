/*
 * Each frame cross-fades the truck's lean clip over blendSpeed seconds. Left input alone or a HUD
 * left turn plays the Rt clip, right plays the Lf clip, and otherwise the neutral clip plays.
 */
using UnityEngine;

public class TriggerLeanAnimation : GameManaged 
{
	public float blendSpeed = 0.5f;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if((Utils.GETLEFT && !Utils.GETRIGHT) || GameManager.HUDManagerObj.IsTurningLeft)
		{	
			animation.CrossFade("Truck_lean_01_Rt", blendSpeed);
		
		} else if((Utils.GETRIGHT && !Utils.GETLEFT) || GameManager.HUDManagerObj.IsTurningRight)
		{
			animation.CrossFade("Truck_lean_01_Lf", blendSpeed);
		} else
		{
			animation.CrossFade("Truck_lean_01", blendSpeed);
		}
	}
}
