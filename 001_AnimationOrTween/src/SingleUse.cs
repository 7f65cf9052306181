/*
 * Tracks one single-use item's stock and per-round state. It is available while stocked and not
 * yet used this round. Activate marks it used and records tracking, then either applies the tool
 * kit at once or stays active until Deactivate.
 */
using UnityEngine;

public class SingleUse {
	
	private SingleUse.Type type;
	
	private bool hasBeenUsed;
	private bool isActive;
	private int count;

	public const int MAX_COUNT = 99;
	
	public SingleUse(Type t){
		type = t;
	}

	public int Count{
		get{
			return count;
		}
		set{
			count = value;
		}
	}
	
	public bool IsAvailable{
		get{
			// Activate does not reduce Count; hasBeenUsed alone blocks a second use until
			// Initialize.
			return Count > 0 && !hasBeenUsed;
		}
	}
	
	public bool IsActive{
		get{
			return isActive;
		}
	}
	
	public bool IsSelectableOnStart{
		get{
			return IsAvailable && !IsActive && type != Type.TOOL_KIT; // NOTE: Tool kit was originally allowed to be picked up at the start of a round.
		}
	}
	
	public void Initialize(){
		Deactivate();
		hasBeenUsed = false;
	}
	
	public bool CanPurchase(){
		return Count < MAX_COUNT;
	}
	
	public void Activate(){
		// NONE returns before anything is tracked or marked used.
		if(type == SingleUse.Type.NONE){
			return;
		}
		
		switch(type){
			case Type.MONEY:
				TrackingContainer.Instance.DoublecoinsUsed = true;
				break;
			case Type.LEAD:
				TrackingContainer.Instance.LeadUsed = true;
				break;
			case Type.TOOL_KIT:
				TrackingContainer.Instance.ToolkitUsed = true;
				break;
		}
		
		if(type == Type.TOOL_KIT){
			// The tool kit acts immediately and never sets isActive.
			UseToolKit();
		} else{
			isActive = true;
		}
		
		if(type == Type.MONEY){
			GameManager.GameStatsObj.UpdateCashMultiplier();
		}
		else if(type == Type.LEAD){
			GameManager.TruckObj.invincibleGlow.emit = true;
		}
		hasBeenUsed = true;
	}
	
	public void UseToolKit(){
		GameManager.UseToolKit();
	}
	
	public void Deactivate(){
		isActive = false;
		
		if(type == Type.LEAD){
			GameManager.TruckObj.invincibleGlow.emit = false;
		}
	}
	
	public enum Type{
		NONE, // Don't use.

		LEAD,
		MONEY,
		TOOL_KIT
	}
}
