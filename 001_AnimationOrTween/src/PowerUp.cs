/*
 * Tracks one power-up kind's rank, duration and active flag. Each rank change adds the kind to the
 * power-up manager's available list and recomputes the duration from that manager's per-rank
 * multiplier. Activate counts the use, plays its sound and starts the kind's effect.
 */
using UnityEngine;

public class PowerUp {
	private PowerUpObj prefab;
	private PowerUp.Type type;
	private int rank;
	private float baseDuration;
	private float duration;
	
	private bool isActive;
	
	public static int MAX_POWER_UP_RANK = 5;
	
	public PowerUp (PowerUpObj obj, float time) {
		this.prefab = obj;
		this.type = obj.type;
		// The duration equals the base value until a rank change recomputes it.
		duration = baseDuration = time;
	}
		
	public PowerUpObj Prefab{
		get{
			return prefab;
		}
	}
	
	public int Rank{
		get{
			return rank;
		}
	}
	
	public float Duration{
		get{
			return duration;
		}
	}
	
	public bool IsActive{
		get{
			return isActive;
		}
	}
	
	public bool CanAddRank(){
		// SetRank does not check this cap.
		return rank < MAX_POWER_UP_RANK;
	}
	
	public void AddRank(){
		PowerUpManager puMan = GameManager.PowerUpManagerObj;
		rank++;
		RankHelper(puMan);
	}
	
	public void SetRank(int newRank){
		PowerUpManager puMan = GameManager.PowerUpManagerObj;
		rank = newRank;
		RankHelper(puMan);
	}
	
	public enum Type{
		NONE, // Should never be used.
		
		GUTS,
		GOLDRUSH,
		PLOW
	}
	
	public void RankHelper(PowerUpManager powerUpManager){
		// The check keeps the list free of repeats across rank changes.
		if(!powerUpManager.AvailableTypes.Contains(type)){
			powerUpManager.AvailableTypes.Add(type);
		}
		
		// Increment duration
		float durationPerRank = 0;
		// NONE matches no case, so durationPerRank stays 0 and the duration stays at the base
		// value.
		switch(type){
			case Type.GUTS:
				durationPerRank = powerUpManager.gutsMultiplierPerRank;
				break;
			
			case Type.GOLDRUSH:
				durationPerRank = powerUpManager.goldrushMultiplierPerRank;
				break;
				
			case Type.PLOW:
				durationPerRank = powerUpManager.plowMultiplierPerRank;
				break;
		}
		
		// Ranks 0 and 1 add nothing; rank 3 with multiplier 0.5 and base 10 gives 10 + 2 * 0.5 *
		// 10 = 20.
		float durOffset = Mathf.Max(Rank - 1, 0) * (durationPerRank) * baseDuration;
		duration = baseDuration + durOffset;
	}
	
	public void Activate(){
		SoundManager.PlaySFX(prefab.AUDIO_UsePowerup, false);
		switch(type){
			case Type.GOLDRUSH:
				TrackingContainer.Instance.GoldrushCollected++;
				break;
			case Type.GUTS:
				TrackingContainer.Instance.GutsCollected++;
				break;
			case Type.PLOW:
				TrackingContainer.Instance.PlowCollected++;
				break;
		}
		
		if(type == Type.GOLDRUSH){
			GameManager.TerrainManagerObj.TurnOnAllCoinTrails();
		}
		else if(type == Type.PLOW){
			GameManager.TruckObj.invincibleGlow.emit = true;
		}
		
		isActive = true;
	}
	
	public void Deactivate(){
		isActive = false;
	}
}
