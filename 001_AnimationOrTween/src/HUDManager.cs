/*
 * In-game HUD that registers itself with GameManager, keeps the distance and money labels current
 * and plays tween triggers for power-up and single-use events. Start indexes the inspector
 * notifier arrays by type, and each event method looks the type up and does nothing when it has no
 * notifier. It also holds left and right turn flags, set and cleared by the
 * TurnLeft/StopTurningLeft pair and the matching right-hand pair.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDManager : GameManaged {
	
	public UILabel distanceLabel;
	public UILabel moneyLabel;
	
	public UIButtonTween luckyNotifierTrigger;
	
	public float MeterMinScale;
	public float MeterMaxScale;
	
	/// <summary>
	/// One inspector entry per power-up type: tweens for start, end and meter pop, plus the
	/// transform whose x scale is the meter.
	/// </summary>
	[System.Serializable]
	public class PowerUpNotifier {
		public PowerUp.Type type;
		
		public UIButtonTween startTrigger;
		public UIButtonTween endTrigger;
		
		public UIButtonTween meterTrigger;
		public Transform meter;
	}
	
	public PowerUpNotifier[] powerUpNotifiers;
	private Dictionary<PowerUp.Type, PowerUpNotifier> pupNotifiersByType;
	
	/// <summary>
	/// One inspector entry per single-use type, with tweens for pick-up and activation.
	/// </summary>
	[System.Serializable]
	public class SingleUseNotifier {
		public SingleUse.Type type;
		
		public UIButtonTween pickUpTrigger;
		public UIButtonTween activateTrigger;
	}
	
	public SingleUseNotifier[] singleUseNotifiers;
	private Dictionary<SingleUse.Type, SingleUseNotifier> suNotifiersByType;
	
	private bool isTurningLeft;
	/// <summary>
	/// True only while left is set and right is not; when both are set, neither property reports a
	/// turn.
	/// </summary>
	public bool IsTurningLeft
	{
		get { return !isTurningRight && isTurningLeft; }
	}
	
	private bool isTurningRight;
	public bool IsTurningRight
	{
		get { return !isTurningLeft && isTurningRight; }
	}
	
	void Start ()
	{
		GameManager.HUDManagerObj = this;
		GameManager.ManagedObjects.Add("HUDManager", this);
		
		pupNotifiersByType = new Dictionary<PowerUp.Type, PowerUpNotifier>();
		// Dictionary.Add throws on a duplicate type, so each type may appear only once per array.
		foreach(PowerUpNotifier notifier in powerUpNotifiers)
		{
			pupNotifiersByType.Add(notifier.type, notifier);
		}
		
		suNotifiersByType = new Dictionary<SingleUse.Type, SingleUseNotifier>();
		foreach(SingleUseNotifier notifier in singleUseNotifiers)
		{
			suNotifiersByType.Add(notifier.type, notifier);
		}
	}
	
	public override void Initialize ()
	{
		base.Initialize ();
		
		isTurningLeft = false;
		isTurningRight = false;
		
		// Resets both turn flags and refreshes the money label for a new run.
		UpdateCollectedMoney ();
	}
	
	public void UpdateDistance()
	{
		GUIManager.UpdateDistance( distanceLabel );
	}
	
	public void UpdateCollectedMoney()
	{
		GUIManager.UpdateCollectedMoney(moneyLabel);
	}
	
	public void NotifyLucky()
	{
		if(luckyNotifierTrigger != null)
		{
			luckyNotifierTrigger.SendMessage("OnClick");
		}
	}
	
	public void StartPowerUp(PowerUp.Type type)
	{
		if(pupNotifiersByType.ContainsKey(type))
		{
			PowerUpNotifier notifier = pupNotifiersByType[type];
			notifier.startTrigger.SendMessage("OnClick");
		}
	}
	
	public void UpdateMeter(PowerUp.Type type, float percentFilled)
	{
		if(pupNotifiersByType.ContainsKey(type))
		{
			PowerUpNotifier notifier = pupNotifiersByType[type];
			Vector3 meterScale = notifier.meter.localScale;
			// Linear map of percentFilled onto the scale range, with no clamping. Example: min
			// 0.2, max 1 and 0.5 filled give 0.6; values above 1 go past MeterMaxScale.
			meterScale.x = MeterMinScale + (MeterMaxScale - MeterMinScale) * percentFilled;
			notifier.meter.localScale = meterScale;
		}
	}
	
	public void PopMeter(PowerUp.Type type)
	{
		if(pupNotifiersByType.ContainsKey(type))
		{
			PowerUpNotifier notifier = pupNotifiersByType[type];
			notifier.meterTrigger.SendMessage("OnClick");
		}
	}
	
	public void EndPowerUp(PowerUp.Type type)
	{
		if(pupNotifiersByType.ContainsKey(type))
		{
			PowerUpNotifier notifier = pupNotifiersByType[type];
			notifier.endTrigger.SendMessage("OnClick");
		}
	}
	
	public void NotifySingleUsePickUp(SingleUse.Type type)
	{
		if(suNotifiersByType.ContainsKey(type))
		{	
			SingleUseNotifier notifier = suNotifiersByType[type];
			notifier.pickUpTrigger.SendMessage("OnClick");
		}
	}
	
	public void NotifySingleUseActivate(SingleUse.Type type)
	{
		if(suNotifiersByType.ContainsKey(type))
		{	
			SingleUseNotifier notifier = suNotifiersByType[type];
			notifier.activateTrigger.SendMessage("OnClick");
		}
	}
	
	public void TurnLeft()
	{
		isTurningLeft = true;
	}
	
	public void StopTurningLeft()
	{
		isTurningLeft = false;
	}
	
	public void TurnRight()
	{
		isTurningRight = true;
	}
	
	public void StopTurningRight()
	{
		isTurningRight = false;
	}
}
