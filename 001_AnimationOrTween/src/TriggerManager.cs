using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// <para>
/// This script handles all triggers.  A trigger is the invisible collider 
/// that is attached in every effect and tile prefab to detect run-time events.
/// </para>
/// <para>
/// When the player collides with an effect or tile trigger, that 
/// object's collider is sent to EnterTrigger.  That function checks
/// the collider's tag to determine which run-time event should be
/// triggered.
/// </para>
/// </summary>
public class TriggerManager : MonoBehaviour
{
	/// <summary>
	/// This class functions like a C++ struct.  This simple class
	/// allows us to Serialize it in the unity editor so we can reference
	/// GameObjects and tags relationships specifically.
	/// </summary>
	[System.Serializable]
	public class TriggerInfo {
		/// <summary>
		/// The tag of the script that wants to be notified that
		/// the player took a specified trigger pathway.
		/// </summary>
		public string tag;
		/// <summary>
		/// This object must both be the parent to the target's main script 
		/// and it's script must be attached to it.
		/// </summary>
		public GameObject target;
		/// <summary>
		/// This is the function name that is called when someone requests
		/// that they be notified that the player took a specified trigger pathway.
		/// </summary>
		public string functionName;
		
		/// <summary>
		/// SendMessage reaches only scripts on the target object itself.
		/// </summary>
		public void Trigger() {
			target.SendMessage(functionName);	
		}
	}
	
	/// <summary>
	/// You can see this array in the Unity editor if the player becomes the parent of 
	/// this script's game object.  This is a manual HashMap.
	/// </summary>
	[SerializeField]
	public TriggerInfo[] triggers;
	private Dictionary<string, TriggerInfo> triggersByTag;
	
	/// <summary>
	/// This function turns the manual HashMap into a real HashMap.
	/// </summary>
	void Start() {	
		// The instance registers itself here so other scripts can reach it through GameManager.
		GameManager.TriggerManagerObj = this;
		
		triggersByTag = new Dictionary<string, TriggerInfo>();
		
		foreach(TriggerInfo ti in triggers)
		{
			if(string.IsNullOrEmpty(ti.tag))
				continue;
			
			// Add throws on a repeated tag, so each tag may appear only once in the array.
			triggersByTag.Add(ti.tag, ti);
		}
	}
	
	/// <summary>
	/// If the player touches any specified trigger, this function sends their information 
	/// to the triggering script.  #Important, this collider also comes from effects objects so you cannot attach anything
	/// to GetComponent<Player>() and get a result; you have to attach a script for how unique effects can 
	/// be handled by the effect.
	/// </summary>
	/// <param name='collider'>
	/// The tag of the collider being touched is checked against known events by tags.
	/// </param>
	public void EnterTrigger(Collider collider) {
		// Coins are still collected in other states, such as dying; only the menu, pause and none
		// states ignore contact.
		if (GameManager.CurrFrameState == GameManager.GameState.NONE
                || GameManager.CurrFrameState == GameManager.GameState.MAIN_MENU
                || GameManager.CurrFrameState == GameManager.GameState.GAME_PAUSE)
			//just to be sure, stop trigger from doing anything if we're not playing a game
			return;

		PowerUpManager pwrUpMgr = GameManager.PowerUpManagerObj;
		string tag = collider.tag;

		// stats tracking
		if (tag == "Milestone")
		{
			GameManager.GameStatsObj.NotifyMilestone();
		}

		//Pick up money.
		if (tag == "Money" || tag == "MoneyLeft" || tag == "MoneyRight" || tag == "MoneyBoost" || tag == "MoneyGem")
		{
			switch (tag)
			{
				case "Money":
					GameManager.GameStatsObj.PickUpMoney(tag);
					GameManager.TerrainManagerObj.pool.removeCoin(collider.gameObject);
					break;
				case "MoneyLeft":
					GameManager.GameStatsObj.PickUpMoney(tag);
					GameManager.TerrainManagerObj.pool.removeLeftCoin(collider.gameObject);
					break;
				case "MoneyRight":
					GameManager.GameStatsObj.PickUpMoney(tag);
					GameManager.TerrainManagerObj.pool.removeRightCoin(collider.gameObject);
					break;
				case "MoneyBoost":
                    //Double Cash
                    GameManager.GameStatsObj.PickUpMoney(tag);
					GameManager.TerrainManagerObj.pool.removeBoostCoin(collider.gameObject);
					break;
                case "MoneyGem":
                    //Piggy Bank
                    GameManager.GameStatsObj.BreakPinata(GameManager.GameStatsObj.gemValue);
                    GameManager.PoolManagerObj.ActivateGemExplosion(collider.transform.position);
					GameManager.TerrainManagerObj.pool.removeGem(collider.gameObject);
					SoundManager.PlaySFX( GameManager.TruckObj.AUDIO_Crash_Light , false );
					break;
			}

			// While Gold Rush is active, every coin or gem raises its meter.
			if (pwrUpMgr.CurrentPowerUp == PowerUp.Type.GOLDRUSH)
			{
				pwrUpMgr.BumpMeter(1f);
			}
		}
	
		// Beyond this point, only active play reaches the tag callbacks and the pickups.
		if(!GameManager.IsPlayingGame)
			return;

		// Callbacks registered in the inspector run before the built-in power-up and single-use
		// handling.
		if(triggersByTag.ContainsKey(tag)) {
			triggersByTag[tag].Trigger();
		}		
		
		if(tag == "PowerUp")
		{
			// The pickup's script sits on the parent of the collider, so a trigger with no parent
			// throws.
			GameObject parentObj = collider.transform.parent.gameObject;
			PowerUp.Type thisType = parentObj.GetComponent<PowerUpObj>().type;

			pwrUpMgr.PickUpPowerUp(thisType); 

			switch(thisType)
			{
				case PowerUp.Type.GOLDRUSH: GameManager.TerrainManagerObj.pool.removeGoldRush(parentObj); break;
				case PowerUp.Type.GUTS:     GameManager.TerrainManagerObj.pool.removeGuts(parentObj);     break;
				case PowerUp.Type.PLOW:     GameManager.TerrainManagerObj.pool.removePlow(parentObj);     break;
			}			
		}
		else if(tag == "SingleUse")
		{
			GameObject parentObj = collider.transform.parent.gameObject;
			SingleUse.Type thisType = parentObj.GetComponent<SingleUseObj>().type;

			// The sound plays even for a single-use type with no pool case.
			SingleUseManager.PickUpSingleUse(thisType); 

			switch(thisType)
			{
				case SingleUse.Type.LEAD:     	GameManager.TerrainManagerObj.pool.removeLead(parentObj);     	break;
				case SingleUse.Type.MONEY:     GameManager.TerrainManagerObj.pool.removeCash(parentObj);     	break;
				case SingleUse.Type.TOOL_KIT:     GameManager.TerrainManagerObj.pool.removeToolKit(parentObj);     	break;
			}
			
			SoundManager.PlaySFX(GameManager.TruckObj.AUDIO_Collect_SingleUse, false);
		}
	}
	
	/// <summary>
	/// This disables the truck's shadows and requests the player's death.  Player game over.
	/// </summary>
	public void DieFromTrigger() {
        // Shadows are turned off before the death request.
        GameManager.TruckObj.DisableShadows();
		GameManager.RequestToDie(GameManager.CauseOfDeath.DEATH_TRIGGER);
	}
}
