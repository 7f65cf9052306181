using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns one PowerUp per prefab type, the shared countdown meter, and the two-way map between
/// power-ups and single uses.
/// </summary>
public class PowerUpManager : GameManaged {
	
	public float goldrushBaseDistance;
	
	public PowerUpObj[] powerUpPrefabs;
	private Dictionary<PowerUp.Type, PowerUp> powerUps;
	private List<PowerUp.Type> availableTypes;
	
	/** The current powerup, the player is using.*/
	private PowerUp.Type currentPowerUp;
	/// <summary>
	/// The type that just ended. It is kept only until reward tiles spawn for it, then reset to
	/// NONE.
	/// </summary>
	private PowerUp.Type currentReward; // The current state the player is in.
	
	/** Kinda hacky, but works. */
	/** The translations from powerups to single uses. */
	public PowerUpSingleUse[] singleUseAssociations;
	private Dictionary<PowerUp.Type, SingleUse.Type> singleUseTypesByPowerUp;
	private Dictionary<SingleUse.Type, PowerUp.Type> powerUpTypesBySingleUse;	
	
	private EggTimer meter;
	public float PowerupSpeed;
	public float gutsMeterBonusTime;
	public float gutsDuration;
	public float gutsMultiplierPerRank;
	
	public float goldrushMeterBonusTime;
	public float goldrushDuration;
	public float goldrushMultiplierPerRank;
	
	public float plowMeterBonusTime;
	public float plowDuration;
	public float plowMultiplierPerRank;
	
	private float debug_TotalPowerupTime;
	private float debug_TotalExtraTime;
	
	[System.Serializable]
	public class PowerUpSingleUse{
		public PowerUp.Type powerUpType;
		public SingleUse.Type singleUseType;
	}
	
	public Dictionary<PowerUp.Type, PowerUp> PowerUps{
		get{
			return powerUps;
		}
	}
	
	public List<PowerUp.Type> AvailableTypes{
		get{
			return availableTypes;
		}
	}
	
	public int  TotalRanks{
		get{
			int totalRanks = 0;
			foreach(PowerUp p in powerUps.Values){
				totalRanks += p.Rank;
			}
			return totalRanks;
		}
	}
	
	public PowerUp.Type CurrentPowerUp{
		get{
			return currentPowerUp;
		}
		set{
			currentPowerUp = value;
		}
	}
	
	public PowerUp.Type CurrentReward{
		get{
			return currentReward;
		}
	}
	
	public  Dictionary<PowerUp.Type, SingleUse.Type> SingleUseTypesByPowerUp{
		get{
			return singleUseTypesByPowerUp;
		}
	}
	
	public Dictionary<SingleUse.Type, PowerUp.Type> PowerUpTypesBySingleUse{
		get{
			return powerUpTypesBySingleUse;
		}
	}

	public EggTimer Meter{
		get{
			return meter;
		}
	}

	// Use this for initialization
	void Start() {
		
		GameManager.PowerUpManagerObj = this;
		GameManager.ManagedObjects.Add("PowerUpManager", this);
		
		// Initial power up values
		powerUps = new Dictionary<PowerUp.Type, PowerUp>();
		// Prefab types must be unique, because Dictionary.Add throws on a repeat. A prefab typed
		// NONE is stored with a null PowerUp.
		foreach(PowerUpObj prefab in powerUpPrefabs){
			PowerUp p = null;
			switch(prefab.type){
				case PowerUp.Type.GUTS:
					p = new PowerUp(prefab, gutsDuration);
					break;
				
				case PowerUp.Type.GOLDRUSH:
					p = new PowerUp(prefab, goldrushDuration);
					break;
				
				case PowerUp.Type.PLOW:
					p = new PowerUp(prefab, plowDuration);
					break;
			}
			powerUps.Add(prefab.type, p);
		}

		availableTypes = new List<PowerUp.Type>();
		
		singleUseTypesByPowerUp = new Dictionary<PowerUp.Type, SingleUse.Type>();
		powerUpTypesBySingleUse = new Dictionary<SingleUse.Type, PowerUp.Type>();
		// The association must be one-to-one both ways. A repeated type on either side throws.
		foreach(PowerUpSingleUse assoc in singleUseAssociations){
			singleUseTypesByPowerUp.Add(assoc.powerUpType, assoc.singleUseType);
			powerUpTypesBySingleUse.Add(assoc.singleUseType, assoc.powerUpType);
		}
		
		// Initialize, Die and Update all use the meter, so they depend on Start having run.
		meter = new EggTimer();
	}

	public override void Initialize(){
		base.Initialize();
		
		// The force stop runs only if a power-up is still counting down. The reward is cleared
		// afterwards so nothing spawns from the previous run.
		if(meter.Ticking){
			// Force stop current powerup
			StopPowerUp();
			meter.Stop();
		}
		
		currentReward = PowerUp.Type.NONE;
	}

	/** Simple private function for stopping the current power up, whether or not
	 * it just ended or we're dying in the middle of the power up.*/
	private void StopPowerUp(){
		// Order matters here. The ending type is copied into currentReward before currentPowerUp
		// is cleared, because Update spawns reward tiles from it.
		if(currentPowerUp != PowerUp.Type.NONE){
			GameManager.HUDManagerObj.EndPowerUp(currentPowerUp);
			powerUps[currentPowerUp].Deactivate();
			
			currentReward = currentPowerUp;
			currentPowerUp = PowerUp.Type.NONE;
			
			SoundManager.PlaySFX2(GameManager.TruckObj.AUDIO_Collect_Powerup, false);
			SoundManager.PlayBGM(GameManager.TruckObj.AUDIO_BGM_Menu, true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!GameManager.IsPlayingGame){ 
			return;
		}
		debug_TotalPowerupTime += Time.deltaTime;
		meter.Update();
		GameManager.HUDManagerObj.UpdateMeter(currentPowerUp, meter.TimeLeft / meter.Max);
		
		// StopPowerUp must come first so currentReward holds the type that ended when the tiles
		// spawn.
		if(meter.JustFinished){
			StopPowerUp();
			
			GameManager.TerrainManagerObj.SpawnPowerUpRewardTiles(currentReward);
			currentReward = PowerUp.Type.NONE;
			
			// The PowerUps don't spawn next to each other, so a single use offers more advantage.
			GameManager.TerrainManagerObj.IncrementSingleUseChance();
		}
	}
	
	public void PickUpPowerUp(PowerUp.Type type){
		// A different type ends the running one and restarts the meter at the new type's
		// duration.
		if(currentPowerUp == type && meter.Ticking){ // If we pick up the same powerup that's currently in use, ignore it.
			return;
		}
		
		if(currentPowerUp != PowerUp.Type.NONE){
			GameManager.HUDManagerObj.EndPowerUp(currentPowerUp);
			powerUps[currentPowerUp].Deactivate();
		}
		currentPowerUp = type;
		ActivatePowerUp();
		SoundManager.PlaySFX2(GameManager.TruckObj.AUDIO_Collect_Powerup, false);
	}
	
	private void ActivatePowerUp(){
		if(currentPowerUp != PowerUp.Type.NONE){
			PowerUp power = powerUps [currentPowerUp];
			power.Activate();
			
			// Set EggTimer with appropriate power up duration
			float dur = power.Duration;
			meter.Set(dur, dur);

			HUDManager hud = GameManager.HUDManagerObj;
			hud.StartPowerUp(currentPowerUp);
			// Immediately remove powerups and coins that are in front of the player.
			GameManager.TerrainManagerObj.ClearTilesAhead();
			
			// The debug totals restart with each activation.
			debug_TotalPowerupTime = 0f;
			debug_TotalExtraTime = 0f;
			
			SoundManager.PlayBGM(GameManager.TruckObj.AUDIO_BGM_Bonus, true);
		}
	}
	
	/// <summary>
	/// numTimes scales the type's bonus. With numTimes 2 and gutsMeterBonusTime 0.5, one second is
	/// added. With no power-up running, zero is added, but the HUD is still refreshed and popped.
	/// </summary>
	public void BumpMeter(float numTimes = 1.0f){
		float incrementTime = 0;
		
		switch(currentPowerUp){
			case PowerUp.Type.GUTS:
				incrementTime = numTimes * gutsMeterBonusTime;
				break;
			case PowerUp.Type.GOLDRUSH:
				incrementTime = numTimes * goldrushMeterBonusTime;
				break;
			case PowerUp.Type.PLOW:
				incrementTime = numTimes * plowMeterBonusTime;
				break;
			default:
				incrementTime = 0;
				break;
		}
		
		meter.AddTime(incrementTime);
		debug_TotalExtraTime += incrementTime;

		HUDManager hud = GameManager.HUDManagerObj;
		hud.UpdateMeter(currentPowerUp, meter.TimeLeft / meter.Max);
		hud.PopMeter(currentPowerUp);
	}
	
	public override void Die(){
		// Calls in any other state are ignored, base.Die included.
		if(GameManager.Instance.currState == GameManager.GameState.DIED){
			base.Die();
			if(meter.Ticking){
				// Force stop current powerup
				StopPowerUp();
				meter.Stop();
			}
			
			currentReward = PowerUp.Type.NONE;
		}
	}
}
