using UnityEngine;

/// <summary>
/// Registers with the manager so Initialize can restore the rotation captured at Start.
/// </summary>
public class TriggerTurnAnimation : GameManaged
{
	private Quaternion startingRotation;
    // Use this for initialization
    void Start()
    {
    	// Registration uses a fixed key; a second instance adding the same key may clash.
    	GameManager.ManagedObjects.Add("TriggerTurnAnimation", this);
		startingRotation = transform.rotation;
    }
	
	public override void Initialize ()
	{
		base.Initialize ();
		// Restores the rotation captured in Start, undoing any turn left from the last run.
		transform.rotation = startingRotation;
	}

    // Update is called once per frame
    void Update()
    {
		if(!GameManager.IsPlayingGame) return;
    }
}
