/*
 * Moves the player truck forward and sideways every frame while a game is playing. Update picks a
 * forward speed from the startup ramp, a powerup speed, the ease-down after a lead, or the base
 * speed, then adds boost. It combines separate left and right speeds for cab and trailer into one
 * sideways velocity, translates the truck, turns the model to face the move, and adds the z change
 * to the run distance. TruckBody's trigger callbacks set CollidingOnLeft and CollidingOnRight, and
 * FixedUpdate damps the speed toward whichever wall is touched. Initialize, ResetFromSpawnPoint
 * and RESET restore state through Reset and also reinitialize the body registered as "TruckBody".
 */
using UnityEngine;

public class Truck : GameManaged 
{
	/* 	
		Cab & Main
	*/
	//Anchors & Arrays

	public GameObject[] cabModelPrefabs;
	/// <summary>
	/// SelectTruck destroys every child of this transform before parenting the newly instantiated
	/// cab model here.
	/// </summary>
	public Transform cabModelParent;

	public Transform theCab;
	public Transform theTrailer;
	/// <summary>
	/// Initialize and ResetFromSpawnPoint reset this target together with the truck, so the trailer
	/// starts behind it again.
	/// </summary>
	public TrailerRotationTargetObj theTrailerTarget;

	public ParticleEmitter invincibleGlow;
	public ParticleSystem boost1;
	public ParticleSystem boost2;

	public GameObject[] shadows;

	/// <summary>
	/// Captured in Start; Initialize resets to it, and ResetFromSpawnPoint uses it as the spawn
	/// when the current tile is null.
	/// </summary>
	[SerializeField]
	private Vector3 startingPosition;
	/// <summary>
	/// Position before the latest move, so the distance added to the run is the z change across the
	/// move.
	/// </summary>
	[SerializeField]
	private Vector3 lastPosition;

	public float halfWidth;

	//Linear Values
	//Tweakables
	public float leadSpeed;
	/// <summary>
	/// The lead item is deactivated once GameStats.WorldDistance reaches this value.
	/// </summary>
	public float leadDistance;
	/// <summary>
	/// Upper limit of currBoost, which is added on top of the chosen forward speed.
	/// </summary>
	public float boost;

	[SerializeField]
	private float currSpeed;
	public float CurrSpeed
	{
		get { return currSpeed; }
	}

    /// <summary>
    /// Seconds for both speed ramps: from 0 up to the goal after Reset, and from leadSpeed down to
    /// base speed after a lead ends.
    /// </summary>
    public float zeroToSixty;
    /// <summary>
    /// Set by Reset, so each reset or respawn starts the climb from standstill again.
    /// </summary>
    private float speedLerpStart;
    /// <summary>
    /// Set when the lead deactivates, which starts the ease from leadSpeed down to base speed.
    /// </summary>
    private float slowLerpStart;

	//Etc
	public Transform animController;
	
	//Rotational Values
	//Tweakables
	[SerializeField]
	private Quaternion startingRotation;
	
	
	//Strafing Values
	public float minFullStrafingSpeed;
	public float maxFullStrafingSpeed;

	[SerializeField]
	private float fullStrafingSpeed;
	[SerializeField]
	private float currStrafingVelocity;

	/// <summary>
	/// Strafe modifiers scale how fast a held turn builds side speed and slide modifiers how fast
	/// it falls off after release; both divide the step, so a larger value means a slower change.
	/// </summary>
	public float cabStrafeModifier;
    public float cabSlideModifier;
	/// <summary>
	/// Each of the four side speeds is kept between 0 and fullStrafingSpeed by the Cap methods.
	/// </summary>
	private float currCabLeftSpeed;
	private float currCabRightSpeed;

	public float trailerStrafeModifier;
    public float trailerSlideModifier;
    private float currTrailerLeftSpeed;
	private float currTrailerRightSpeed;

    /// <summary>
    /// Fraction of the side speed toward a touched wall removed per physics step; at 0.15 a speed
    /// of 10 becomes 8.5, then 7.225.
    /// </summary>
    public float wallLerp = 0.15f;

    public AudioClip AUDIO_EngineIdle;
    /// <summary>
    /// UpdateBoost plays indices 0 (start), 1 (loop) and 2 (stop), so this array needs at least
    /// three clips.
    /// </summary>
    public AudioClip[] AUDIO_EngineBoost;
    public AudioClip AUDIO_BGM_Menu;
    public AudioClip AUDIO_BGM_Bonus;
    public AudioClip AUDIO_Collect_Powerup;
    public AudioClip AUDIO_Collect_Cash;
    public AudioClip AUDIO_Collect_Gems;
    public AudioClip AUDIO_Collect_SingleUse;
    public AudioClip AUDIO_Crash_Light;
    public AudioClip AUDIO_Crash_Heavy;
    /// <summary>
    /// TruckBody picks a random clip from these landing arrays, so each needs at least one entry.
    /// </summary>
    public AudioClip[] AUDIO_Crash_Land_Heavy;
    public AudioClip[] AUDIO_Crash_Land_Light;
    public AudioClip AUDIO_BUY_Coins;
    public AudioClip AUDIO_TireScreech;
    public AudioClip AUDIO_TruckStart;
    public AudioClip AUDIO_Start_Default;
    public AudioClip AUDIO_Start_Alex;
    public AudioClip AUDIO_Start_Hugh;
    public AudioClip AUDIO_Start_Lisa;
    public AudioClip AUDIO_End;

    public float ScreechTheshhold;
    /// <summary>
    /// True until a turn on that side starts; a screech can only play on the frame a turn begins.
    /// </summary>
    private bool ReadyToScreechLeft;
    private bool ReadyToScreechRight;

    private float pastStrafingVelocity;

	/// <summary>
	/// Set every frame by TruckBody.OnTriggerStay for LeftBoundary and RightBoundary and cleared in
	/// OnTriggerExit; Reset also clears them.
	/// </summary>
	public bool CollidingOnLeft { get; set; }
	public bool CollidingOnRight { get; set; }

    [SerializeField]
    private float currBoost;
    /// <summary>
    /// TruckBody reads this to choose the higher ceiling for jumps taken while boosting.
    /// </summary>
    public bool IsBoosting { get { return currBoost > 0; } }


	public GameObject snow;

    /// <summary>
    /// Registers itself as GameManager.TruckObj and under "Truck", and captures the position and
    /// rotation that every Reset restores.
    /// </summary>
    void Start()
    {
        GameManager.TruckObj = this;
        GameManager.ManagedObjects.Add("Truck", this);
        startingPosition = transform.position;
        startingRotation = animController.rotation;
        SoundManager.PlayBGM(AUDIO_BGM_Menu, true);
        ReadyToScreechLeft = true;
        ReadyToScreechRight = true;
        currBoost = 0;
    }

    /// <summary>
    /// Reset runs before the trailer target is reset, so both start from the same position.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        //Disable Snow
        if (snow)
        {
            snow.SetActiveRecursively(false);
        }
        DisableBoostEmissions();
        Reset(startingPosition);
        // The trailer's pivot goes back behind the truck too, or it trails from where the last run ended.
        theTrailerTarget.ResetPosition();
    }

    /// <summary>
    /// Writes enableEmission only when its value would change.
    /// </summary>
    void EnableBoostEmissions()
    {
        if (!boost1.enableEmission)
        {
            boost1.enableEmission = true;
        }
        if (!boost2.enableEmission)
        {
            boost2.enableEmission = true;
        }
    }

    void DisableBoostEmissions()
    {
        if (boost1.enableEmission)
        {
            boost1.enableEmission = false;
        }
        if (boost2.enableEmission)
        {
            boost2.enableEmission = false;
        }
    }

    /// <summary>
    /// Zeroes forward, side and boost speeds and restarts the speed ramp clock, so the next Update
    /// climbs from 0 over zeroToSixty seconds.
    /// </summary>
    void Reset(Vector3 position)
    {
        transform.position = position;
        animController.rotation = startingRotation;
        theTrailer.rotation = startingRotation;
        
        currSpeed = 0;
        currStrafingVelocity = 0;

        currCabLeftSpeed = 0;
        currCabRightSpeed = 0;
        currTrailerLeftSpeed = 0;
        currTrailerRightSpeed = 0;
        
        speedLerpStart = Time.time;

        CollidingOnLeft = false;
        CollidingOnRight = false;
        currBoost = 0;
        EnableShadows();
    }

    public void EnableShadows()
    {
        foreach (GameObject shadow in shadows)
        {
            shadow.active = true;
        }
    }

    public void DisableShadows()
    {
        foreach (GameObject shadow in shadows)
        {
            shadow.active = false;
        }
    }

    /// <summary>
    /// Wall damping runs at the physics rate because the flags come from trigger callbacks.
    /// </summary>
    void FixedUpdate()
    {
        if (CollidingOnLeft)
        {
            CollideOnLeft();
        }
        if (CollidingOnRight)
        {
            CollideOnRight();
        }
    }


	void Update ()
    {

        // Outside play the truck does not move, and boost particles are turned off.
        if (!GameManager.IsPlayingGame)
        {
            DisableBoostEmissions();
            return;
        }

		//If Lead is on
		SingleUse lead = SingleUseManager.SingleUseItems[SingleUse.Type.LEAD];

		// When the lead ends, slowLerpStart is stamped so speed eases down from leadSpeed instead
		// of dropping at once.
		if(lead.IsActive)
		{
			//If traversed it's distance, end it
			if(GameManager.GameStatsObj.WorldDistance >= leadDistance)
			{
				lead.Deactivate();
                slowLerpStart = Time.time;
			}
		}

        float baseSpeed = GameManager.IntensityManagerObj.CurrBaseSpeed;
	
		//Calculate Speed
		float goalSpeed = lead.IsActive ? leadSpeed : baseSpeed;

        float speedElapsed = Time.time - speedLerpStart;
        float slowLerpElapsed = Time.time - slowLerpStart;

        // Precedence: startup ramp, then powerup speed, then lead ease-down, then goal speed. With
        // zeroToSixty 2 and goal 30, 0.5 s after Reset gives delta 0.25 and speed 7.5.
        if (speedElapsed < zeroToSixty)
        {
            //Magic Control
            float delta = speedElapsed / zeroToSixty;

            currSpeed = Mathf.Lerp(0, goalSpeed, delta);
        }
        // If a powerup is active
        else if (GameManager.PowerUpManagerObj.CurrentPowerUp != PowerUp.Type.NONE)
        {
            currSpeed = GameManager.PowerUpManagerObj.PowerupSpeed;
        }
        else if (slowLerpElapsed < zeroToSixty && goalSpeed == baseSpeed)
        {
            //Magic Control
            float delta = slowLerpElapsed / zeroToSixty;

            currSpeed = Mathf.Lerp(leadSpeed, goalSpeed, delta);
        }
        else
        {
            currSpeed = goalSpeed;
        }

        //Apply Boost
        UpdateBoost();
        // Boost is added after the choice, so it stacks on powerup and lead speeds as well.
        currSpeed += currBoost;
		
		
		//Calculate Strafing
		UpdateStrafingVelocity();
		Vector3 move;
		move.x = this.currStrafingVelocity * Time.deltaTime;
		move.y = this.transform.forward.y * Time.deltaTime;
		// Translate moves in the truck's own space, so z is forward and x is sideways.
		move.z = this.currSpeed * Time.deltaTime;
		lastPosition = transform.position;
		
		transform.Translate(move);
		
		// The model faces the combined move, so sideways speed shows as yaw.
		animController.rotation = Quaternion.LookRotation(move);
		
		// The run distance grows by the forward z change of this frame's move.
		GameManager.GameStatsObj.AddDistanceThisRun(transform.position.z - lastPosition.z);
    }

	/// <summary>
	/// Eases both left speeds toward zero and then caps them, so the truck stops pressing into the
	/// wall over a few physics steps.
	/// </summary>
	void CollideOnLeft()
    {
        currCabLeftSpeed = Mathf.Lerp(currCabLeftSpeed, 0.0f, wallLerp);
        currTrailerLeftSpeed = Mathf.Lerp(currTrailerLeftSpeed, 0.0f, wallLerp);
		CapLeftSpeed();
    }

    void CollideOnRight()
    {
        currCabRightSpeed = Mathf.Lerp(currCabRightSpeed, 0.0f, wallLerp);
        currTrailerRightSpeed = Mathf.Lerp(currTrailerRightSpeed, 0.0f, wallLerp);
        CapRightSpeed();
    }

	void CapLeftSpeed()
	{
		currCabLeftSpeed = Mathf.Clamp(currCabLeftSpeed , 0, fullStrafingSpeed);
        currTrailerLeftSpeed = Mathf.Clamp(currTrailerLeftSpeed , 0, fullStrafingSpeed);
    }

	void CapRightSpeed()
	{
	    currCabRightSpeed = Mathf.Clamp(currCabRightSpeed, 0, fullStrafingSpeed);
	    currTrailerRightSpeed = Mathf.Clamp(currTrailerRightSpeed, 0, fullStrafingSpeed);
	}

    /// <summary>
    /// Holding both sides, or two touches, builds boost at 30 per second up to boost; letting go
    /// drains it at 60 per second. With boost 15 that is 0.5 s to fill and 0.25 s to empty.
    /// Touching a wall drops it to zero. The start sounds play only on the frame boost rises from
    /// zero.
    /// </summary>
    void UpdateBoost()
    {
        //Boost!
        if(Input.touchCount > 1 || 
            (Utils.GETLEFT && Utils.GETRIGHT)) {
            // Near a wall the boost input is ignored and control falls through to the wall branch
            // below.
            if (!CollidingOnLeft && !CollidingOnRight) {

                if (!IsBoosting) {
                    // Turn on boost audio loop, start engine audio
                    SoundManager.PlaySFX(AUDIO_EngineBoost[1], true); // boost loop
                    SoundManager.PlaySFX(AUDIO_EngineBoost[0], false); // engine start audio     
                }
                
                if(currBoost < boost)
                {
                    currBoost += 30.0f * Time.deltaTime;
                    if(currBoost > boost) {
                        currBoost = boost;
                    }
                }

                UpdateBoostEmissions();
                // Returns here so the drain code below does not run in the same frame.
                return;
            }
        }

        if (CollidingOnLeft || CollidingOnRight) {
            // A boost cut short by a wall stops its loop as one that runs out does.
            if (currBoost > 0) {
                SoundManager.PlaySFX(AUDIO_EngineIdle, true);
                SoundManager.PlaySFX(AUDIO_EngineBoost[2], false); // engine stop audio
            }
            currBoost = 0;
        }
        else {
            // Normal deincrement boost
            if(currBoost > 0)
            {
                currBoost -= 60.0f * Time.deltaTime;
                if (currBoost <= 0) {
                    SoundManager.PlaySFX(AUDIO_EngineIdle, true);
                    SoundManager.PlaySFX(AUDIO_EngineBoost[2], false); // engine stop audio
                }
            }
            // Drain can undershoot, so any negative value is clamped back to zero.
            if(currBoost < 0)
            {
                currBoost = 0;
            }
        }

        UpdateBoostEmissions();
    }

    void UpdateBoostEmissions()
    {
        if(currBoost != 0)
        {
            EnableBoostEmissions();
        }
        else
        {
            DisableBoostEmissions();
        }
    }
	
	/// <summary>
	/// The side speed cap follows the square of currSpeed / (leadSpeed - startingBaseSpeed). With
	/// leadSpeed 50, starting base 20 and currSpeed 15, the ratio is 0.5, which squares to 0.25, so
	/// the cap sits a quarter of the way from min to max. Mathf.Lerp clamps the ratio to 0..1. Each
	/// step is deltaTime / (modifier * currSpeed) * cap, so the same input changes side speed less
	/// at higher forward speed.
	/// </summary>
	void UpdateStrafingVelocity()
	{		
		//Account for driving speed too
        float maxSpeed = leadSpeed;
		float adjustedSpeed = this.currSpeed / (maxSpeed - GameManager.IntensityManagerObj.startingBaseSpeed);
		adjustedSpeed *= adjustedSpeed;
		
		this.fullStrafingSpeed = Mathf.Lerp( this.minFullStrafingSpeed, this.maxFullStrafingSpeed, adjustedSpeed);
		
		float cabStrafeStep;
		float cabStrafeSpeed = cabStrafeModifier * currSpeed;
        cabStrafeStep = Time.deltaTime / (cabStrafeSpeed) * fullStrafingSpeed;
			
		float trailerStrafeStep;
        float trailerStrafeSpeed = trailerStrafeModifier * currSpeed;
        trailerStrafeStep = Time.deltaTime / (trailerStrafeSpeed) * fullStrafingSpeed;

        float cabSlideStep;
        float cabSlideSpeed = cabSlideModifier * currSpeed;
        cabSlideStep = Time.deltaTime / (cabSlideSpeed) * fullStrafingSpeed;
			
		float trailerSlideStep;
        float trailerSlideSpeed = trailerSlideModifier * currSpeed;
        trailerSlideStep = Time.deltaTime / (trailerSlideSpeed) * fullStrafingSpeed;

        // The && binds before the ||: side input is read when boost is not held or a wall is
        // touched. While boosting away from walls the side speeds hold their values.
        if (Input.touchCount < 2 && (!Utils.GETLEFT || !Utils.GETRIGHT) || (CollidingOnLeft || CollidingOnRight)) {
            // The side touching a wall is skipped here, because CollideOnLeft damps that side.
            if (!CollidingOnLeft)
            {
                bool turningLeft = Utils.GETLEFT || GameManager.HUDManagerObj.IsTurningLeft;
                CalculateLeftSpeed(cabStrafeStep, trailerStrafeStep, cabSlideStep, trailerSlideStep, turningLeft);
            }

            if(!CollidingOnRight)
            {
                bool turningRight = Utils.GETRIGHT || GameManager.HUDManagerObj.IsTurningRight;
                CalculateRightSpeed(cabStrafeStep, trailerStrafeStep, cabSlideStep, trailerSlideStep, turningRight);
            }
        }

		//Check Bounds
		RestrictLeftAndRight();
		
	    // Cab and trailer contributions are summed, so both move the truck together.
	    var cabSpeed = currCabRightSpeed - currCabLeftSpeed;
        var trailerSpeed = currTrailerRightSpeed - currTrailerLeftSpeed;

        currStrafingVelocity = cabSpeed + trailerSpeed;
	}
    /// <summary>
    /// A held left turn adds the strafe step; otherwise the slide step is subtracted, then the
    /// result is capped. Random.Range(0, 99) returns 0..98, so a screech plays on about half of new
    /// turns.
    /// </summary>
    void CalculateLeftSpeed(float cabStrafeStep, float trailerStrafeStep, float cabSlideStep, float trailerSlideStep, bool turningLeft)
    {
        if (turningLeft)
        {
            currCabLeftSpeed += cabStrafeStep;
            currTrailerLeftSpeed += trailerStrafeStep;

            // Play turning screech
            if (ReadyToScreechLeft && UnityEngine.Random.Range(0, 99) < 50) {
                SoundManager.PlaySFX(AUDIO_TireScreech, false);
            }

            ReadyToScreechLeft = false;
        }
        else
        {
            // Set ready to screech if just started sliding left
            if (!ReadyToScreechLeft) {
                bool StillTurningRight = Utils.GETRIGHT || GameManager.HUDManagerObj.IsTurningRight;
                if (StillTurningRight) {
                    ReadyToScreechRight = true;
                }
            }

            currCabLeftSpeed -= cabSlideStep;
            currTrailerLeftSpeed -= trailerSlideStep;

            ReadyToScreechLeft = true;
        }

        CapLeftSpeed();
    }

    /// <summary>
    /// Mirror of CalculateLeftSpeed. It runs after it in each frame, so a same-frame switch from
    /// left to right finds the right screech already re-armed.
    /// </summary>
    void CalculateRightSpeed(float cabStrafeStep, float trailerStrafeStep, float cabSlideStep, float trailerSlideStep, bool turningRight)
    {
        if (turningRight)
        {
            currCabRightSpeed += cabStrafeStep;
            currTrailerRightSpeed += trailerStrafeStep;

            if (ReadyToScreechRight && UnityEngine.Random.Range(0, 99) < 50) {
                SoundManager.PlaySFX(AUDIO_TireScreech, false);
            }

            ReadyToScreechRight = false;
        }
        else
        {
            if (!ReadyToScreechRight) {
                bool StillTurningLeft = Utils.GETLEFT || GameManager.HUDManagerObj.IsTurningLeft;
                if (StillTurningLeft) {
                    ReadyToScreechLeft = true;
                }
            }

            currCabRightSpeed -= cabSlideStep;
            currTrailerRightSpeed -= trailerSlideStep;

            ReadyToScreechRight = true;
        }

        CapRightSpeed();
    }

    /// <summary>
    /// Clamps x to the current tile's truck range, offset by the tile's world x, and zeroes the
    /// side speeds toward the crossed edge. If the tile's min is greater than its max, it logs an
    /// error and leaves the position alone.
    /// </summary>
    void RestrictLeftAndRight()
    {

        var currTile = GameManager.TerrainManagerObj.CurrTile;

        var minX = currTile.transform.position.x + currTile.truckMinX;
        var maxX = currTile.transform.position.x + currTile.truckMaxX;

        if (minX > maxX) {
            Debug.LogError(currTile.name + " tile has conflicting min and max positions for truck.");
            return;
        }

        if (transform.position.x < minX) {
            var newPos = new Vector3(minX, transform.position.y, transform.position.z);
            transform.position = newPos;
            currCabLeftSpeed = 0;
            currTrailerLeftSpeed = 0;
            return;
        }

        if (transform.position.x > maxX) {

            var newPos = new Vector3(maxX, transform.position.y, transform.position.z);
            transform.position = newPos;
            currCabRightSpeed = 0;
            currTrailerRightSpeed = 0;
            return;
        }
    }

    public void SelectTruck(int index)
    {
        // An index at or past the prefab count leaves the current cab unchanged.
        if (index >= cabModelPrefabs.Length) return;

        foreach (Transform t in cabModelParent)
        {
            Destroy(t.gameObject);
        }

        GameObject cabModel = Instantiate(cabModelPrefabs[index], cabModelParent.transform.position, cabModelParent.transform.rotation) as GameObject;
        cabModel.transform.parent = cabModelParent;
    }

    /// <summary>
    /// Respawns at the furthest spawn point of the current tile that lies at or behind the truck,
    /// never behind the tile origin. With the tile at z 100, points at 110, 140 and 170, and the
    /// truck at 150, it picks 140.
    /// </summary>
    public void ResetFromSpawnPoint()
    {
        var currTile = GameManager.TerrainManagerObj.CurrTile;
        
        // Hack to resolve y spawn issues
        if (currTile.tag == "YTile") {
            // Tiles tagged "YTile" have their tiles ahead cleared before respawning.
            GameManager.TerrainManagerObj.ClearTilesAhead();
        }
 
        //Account for if we don't spawn on trigger
        Vector3 spawnPosition = this.startingPosition;
        if (currTile != null) {
            spawnPosition = currTile.transform.position;
            foreach (Transform spawnPoint in currTile.truckSpawnPoints)
            {
                float spawnPointZ = spawnPoint.position.z;
                float truckZ = transform.position.z;
                if (spawnPointZ <= truckZ && spawnPointZ >= spawnPosition.z) {
                    spawnPosition = spawnPoint.position;
                }
            }
        }
        // lastPosition is taken here, so the call below reports the z change back to the spawn
        // point, negative when it lies behind.
        lastPosition = transform.position;
        Reset(spawnPosition);

        //Also reset the truck body
        GameManager.ManagedObjects["TruckBody"].Initialize();
        // The trailer target is reset after the body, so trailer and body restart from the spawn.
        theTrailerTarget.ResetFromSpawnPoint();
		GameManager.GameStatsObj.AddDistanceThisRun(transform.position.z - lastPosition.z);
    }
    
    /// <summary>
    /// Initializes the truck and then its body, which is found through the "TruckBody"
    /// registration.
    /// </summary>
    public void RESET()
    {
        Initialize();
        GameManager.ManagedObjects["TruckBody"].Initialize();
    }
}
