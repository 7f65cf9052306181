/*
 * Drives the truck body as a Rigidbody nested under the Truck. Each FixedUpdate zeroes its local x
 * and z and holds its starting yaw, so physics only changes its height and tilt. It then caps the
 * height, limits the tilt, and checks for falling below the tile. Collision callbacks smash,
 * damage or respawn on obstacles, track air and ramp state for landing sounds and the GUTS meter,
 * and set Truck's wall flags. Die frees all constraints so the body can tumble, and throws it when
 * the death came from a collision.
 */
using UnityEngine;

public class TruckBody : GameManaged 
{
    /// <summary>
    /// Freezes x and z position and y rotation, leaving only vertical motion and pitch or roll
    /// tilt.
    /// </summary>
    private const RigidbodyConstraints DRIVING_CONSTRAINTS = RigidbodyConstraints.FreezePositionX |
                                                    RigidbodyConstraints.FreezePositionZ |
                                                  RigidbodyConstraints.FreezeRotationY;


    /// <summary>
    /// Die switches to this so the body can tumble freely.
    /// </summary>
    private const RigidbodyConstraints DYING_ANIM_CONSTRAINTS = RigidbodyConstraints.None;

    //Layers

    private const int GUI_LAYER         = 8;
    /// <summary>
    /// Initialize uses DAMAGE_LAYER and TRUCK_LAYER to turn collisions between them back on.
    /// </summary>
    private const int TRUCK_LAYER       = 9;
    private const int DAMAGE_LAYER      = 10;
    private const int TERRAIN_LAYER     = 11;
    private const int WHEELS_LAYER      = 12;
    private const int MONEY_LAYER       = 13;
    private const int PARTICLES_LAYER   = 14;
    
    //Position
    Vector3 startingPosition;
    /// <summary>
    /// World rotation captured in Start; used as the target for ramp-jump easing and as the fixed
    /// yaw.
    /// </summary>
    Quaternion startingRotation;

    /// <summary>
    /// Height the body may rise above the local y of its last ground contact; boostHeightCap
    /// replaces it while boosting.
    /// </summary>
    public float heightCap;
    public float boostHeightCap;
    /// <summary>
    /// Local y ceiling, recomputed on every frame of terrain or ramp contact.
    /// </summary>
    private float currMaxHeight;
    /// <summary>
    /// Extra downward speed per second applied while the body is above the ceiling.
    /// </summary>
    public float cappedHeightGravity;

    //Balancing
    //Angles are from -180 to 180
    public float maxLeftAngle;
    /// <summary>
    /// CorrectBalance compares against localEulerAngles in 0..360, so the left and down limits must
    /// lie below 180 and the right and up limits above it, for example 20 and 340 for ±20 degrees.
    /// </summary>
    public float minRightAngle;
    public float maxDownAngle;
    public float minUpAngle;
    
    /// <summary>
    /// Z tilt moves back toward level at balancingSpeed only while the player steers toward that
    /// side; X tilt always recovers at autoBalanceSpeed.
    /// </summary>
    public float balancingSpeed;
    public float autoBalanceSpeed;

    //Jumping
    private bool inAir;
    /// <summary>
    /// Set when contact with a Ramp ends and cleared on any terrain or ramp contact; it drives
    /// heavy landings, rotation easing and the GUTS meter.
    /// </summary>
    public bool InAirOffRamp { get; private set; }

    //Colliders
    public Collider myCollider;

    public Transform theCab;
    public Transform theTrailer;

    //Behaviors
    public float crashForceModifier;
    
    /// <summary>
    /// Truck.ResetFromSpawnPoint and RESET look this body up by the "TruckBody" key.
    /// </summary>
    void Start()
    {
        GameManager.ManagedObjects.Add("TruckBody", this);
        startingPosition = transform.localPosition;
        startingRotation = transform.rotation;
    }

    /// <summary>
    /// Restores driving constraints, pose and the height ceiling, stops motion, re-enables damage
    /// collisions and restores gravity.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        rigidbody.constraints = DRIVING_CONSTRAINTS;
        transform.localPosition = startingPosition;
        currMaxHeight = transform.localPosition.y + heightCap;
        transform.rotation = startingRotation;
        rigidbody.velocity = Vector3.zero;
        InAirOffRamp = false;
        inAir = false;
        Physics.IgnoreLayerCollision(DAMAGE_LAYER, TRUCK_LAYER, false);
        rigidbody.useGravity = true;
    }

    /// <summary>
    /// While GUTS is active the meter grows by each second spent airborne off a ramp.
    /// </summary>
    void Update()
    {
        PowerUpManager powerupMan = GameManager.PowerUpManagerObj;
        
        if (powerupMan.CurrentPowerUp == PowerUp.Type.GUTS && InAirOffRamp)
        {
            powerupMan.BumpMeter(Time.deltaTime);
        }
    }
    
    /// <summary>
    /// While paused the rigidbody sleeps. It is woken on the first physics step whose last frame
    /// state was pause.
    /// </summary>
    void FixedUpdate()
    {
        if (GameManager.CurrFrameState == GameManager.GameState.GAME_PAUSE)
        {
            PausePhysics();
            return;
        }
        else if (GameManager.LastFrameState == GameManager.GameState.GAME_PAUSE)
        {
            ResumePhysics();
        }

        if(!GameManager.IsPlayingGame)
        {
            return;
        }

        if(InAirOffRamp)
        {
            // After a ramp jump the body's rotation moves a quarter of the remaining way back to
            // its starting rotation each step.
            transform.rotation = Quaternion.Lerp(transform.rotation, startingRotation, 0.25f);
        }

        // Keeps the body centered under the truck so that only its height is simulated.
        Vector3 newPos = Vector3.zero;
        newPos.y = transform.localPosition.y;
        transform.localPosition = newPos;
        
        CapHeight();
        
        Vector3 currRotation = transform.localRotation.eulerAngles;
        currRotation.y = startingRotation.eulerAngles.y;
        transform.localRotation = Quaternion.Euler(currRotation);
        
        CorrectBalance();
        CheckForFalling();
    }

    /// <summary>
    /// Angles below 180 are tilts one way and angles above 180 the other. Beyond a limit, the shift
    /// snaps back to it (25 with limit 20 gives -5). Within the limit, the shift never crosses
    /// level: with balancingSpeed 30 and dt 0.02 the step is 0.6, but at 0.4 degrees it becomes
    /// -0.4.
    /// </summary>
    void CorrectBalance()
    {
        float currZAngle = transform.localEulerAngles.z;
        float zShift = 0;

        //Z Axis
        if (currZAngle < 180)
        {
            if (currZAngle <= maxLeftAngle)
            {
                // With both sides held, which is the boost input, the z tilt is left alone.
                if(Utils.GETLEFT && Utils.GETRIGHT)
                {
                    //Do nothing
                }
                else if (Input.touchCount < 2)
                {
                    bool turningLeft = Utils.GETLEFT || GameManager.HUDManagerObj.IsTurningLeft;
                    if (turningLeft)
                    {
                        zShift = -balancingSpeed * Time.deltaTime;
                    }
                }
                
                //Check to make sure we dont go past threshold
                if (zShift + currZAngle < 0)
                {
                    zShift = -currZAngle;
                }
            }
            else { zShift = maxLeftAngle - currZAngle; }
        }
        else //180-360
        {
            if (currZAngle >= minRightAngle)
            {
                if(Utils.GETLEFT && Utils.GETRIGHT)
                {
                    //Do nothing
                }
                else if (Input.touchCount < 2)
                {
                    bool turningRight = Utils.GETRIGHT || GameManager.HUDManagerObj.IsTurningRight;
                    if (turningRight)
                    {
                        zShift = balancingSpeed * Time.deltaTime;
                    }
                }
                
                //Check to make sure we dont go past threshold
                if (zShift + currZAngle > 360)
                {
                    zShift = 360 - currZAngle;
                }
            }
            else { zShift = minRightAngle - currZAngle; }
        }


        float currXAngle = transform.localEulerAngles.x;
        float xShift = 0;

        //X Axis
        if (currXAngle < 180)
        {
            // Pitch recovers on its own every step, clamped so it never passes level.
            if (currXAngle <= maxDownAngle)
            {
                xShift = -autoBalanceSpeed * Time.deltaTime;
       
                //Check to make sure we dont go past threshold
                if (xShift + currXAngle < 0)
                {
                    xShift = -currXAngle;
                }
            }
            else { xShift = maxDownAngle - currXAngle; }
        }
        else //180-360
        {
            if (currXAngle >= minUpAngle)
            {
                xShift = autoBalanceSpeed * Time.deltaTime;
                
                //Check to make sure we dont go past threshold
                if (xShift + currXAngle > 360)
                {
                    xShift = 360 - currXAngle;
                }
            }
            else { xShift = minUpAngle - currXAngle; }
        }
        
        //Apply movement
        transform.Rotate(xShift, 0, zShift);
    }

    /// <summary>
    /// Above the ceiling the body is held at the ceiling, and its vertical velocity is lowered by
    /// cappedHeightGravity * fixedDeltaTime, for example 0.8 per step at 40 and 0.02.
    /// </summary>
    void CapHeight()
    {
        if(transform.localPosition.y > currMaxHeight)
        {
            Vector3 currVelocity = rigidbody.velocity;
            currVelocity.y -= cappedHeightGravity * Time.fixedDeltaTime;
            rigidbody.velocity = currVelocity;
            
            Vector3 currPosition = transform.localPosition;
            currPosition.y = currMaxHeight;
            transform.localPosition = currPosition;
        }
    }

    /// <summary>
    /// Falling more than 10 units below the current tile's minimum y requests death by FALLING.
    /// </summary>
    void CheckForFalling()
    {
        var man = GameManager.TerrainManagerObj;

        float depth = 10.0f;
        float minHeight = man.CurrTileMinY - depth;
        if (transform.position.y < minHeight) {
            GameManager.RequestToDie(GameManager.CauseOfDeath.FALLING);
        }
    }

    /// <summary>
    /// Also runs after death, so obstacles hit while tumbling are smashed without dealing damage.
    /// Otherwise, plow, a plow reward tile or the lead item smashes the obstacle; failing those,
    /// the LUCKY attachment may respawn the truck; failing that, damage is taken unless the game is
    /// already in the DIED state. Every obstacle branch plays the light crash sound.
    /// </summary>
    void OnCollisionEnter(Collision collisionInfo)
    {
        string colliderTag = collisionInfo.collider.tag;
        
        if(GameManager.IsPlayingGame == false && GameManager.Died == false)
        {
            return;
        }
        
        if (colliderTag == "Damage" || colliderTag == "Tree" || colliderTag == "Rock")
        {
            if(GameManager.Died)
            {
                collisionInfo.collider.gameObject.SetActiveRecursively(false);
                DestroyPinata(colliderTag, collisionInfo);
                return;
            }

            PowerUpManager powerupMan = GameManager.PowerUpManagerObj;
            PowerUp plowPowerUp = powerupMan.PowerUps[PowerUp.Type.PLOW];
            
            PowerUp.Type rewardType = GameManager.TerrainManagerObj.CurrTile.RewardType;
            SingleUse lead = SingleUseManager.SingleUseItems[SingleUse.Type.LEAD];

            if (plowPowerUp.IsActive || rewardType == PowerUp.Type.PLOW || lead.IsActive)
            {
                collisionInfo.collider.gameObject.SetActiveRecursively(false);
                DestroyPinata(colliderTag, collisionInfo);

                if(plowPowerUp.IsActive)
                {
                    powerupMan.BumpMeter(1.0f);
                }
            }
            else if(AttachmentManager.CurrAttachment == Attachment.Type.LUCKY && Utils.RandomChance(GameManager.IntensityManagerObj.luckyChancePercent))
            {
                GameManager.HUDManagerObj.NotifyLucky();
                GameManager.TruckObj.ResetFromSpawnPoint();
            }
            else
            {
                if (GameManager.Instance.currState != GameManager.GameState.DIED) {
                    GameManager.GameStatsObj.TakeDamage();
                }
                collisionInfo.collider.gameObject.SetActiveRecursively(false);
                DestroyPinata(colliderTag, collisionInfo);
            }
            SoundManager.PlaySFX(GameManager.TruckObj.AUDIO_Crash_Light, false);
        }

        // A ramp jump lands with a heavy clip and any other airborne landing with a light one.
        if (colliderTag == "Terrain" || colliderTag == "Ramp")
        {
            if (InAirOffRamp) {
                SoundManager.PlaySFX(GameManager.TruckObj.AUDIO_Crash_Land_Heavy[UnityEngine.Random.Range(0, GameManager.TruckObj.AUDIO_Crash_Land_Heavy.Length)], false);
            }
            else if (inAir) {
                SoundManager.PlaySFX(GameManager.TruckObj.AUDIO_Crash_Land_Light[UnityEngine.Random.Range(0, GameManager.TruckObj.AUDIO_Crash_Land_Light.Length)], false);
            }
        }
    }

    void OnCollisionStay(Collision collisionInfo)
    {
        if(!GameManager.IsPlayingGame)
        {
            return;
        }
        
        // Velocity is zeroed on every contact frame, whatever the collider's tag.
        rigidbody.velocity = Vector3.zero;

        string colliderTag = collisionInfo.collider.tag;

        if (colliderTag == "Terrain" || colliderTag == "Ramp")
        {
            inAir = false; 
            InAirOffRamp = false;
            // The ceiling is recomputed from the current height, so a boost on the ground permits
            // a higher jump.
            float heightCap = GameManager.TruckObj.IsBoosting ? boostHeightCap : this.heightCap;
            currMaxHeight = transform.localPosition.y + heightCap;
        }
    }

    void OnCollisionExit(Collision collisionInfo)
    {
        if(!GameManager.IsPlayingGame)
        {
            return;
        }
        
        string colliderTag = collisionInfo.collider.tag;
        // Leaving terrain marks the body as airborne; only leaving a ramp also marks it as a ramp
        // jump.
        if (colliderTag == "Terrain" || colliderTag == "Ramp")
        {
            inAir = true;
            if (colliderTag == "Ramp")
            {
                InAirOffRamp = true;
            }
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if(!GameManager.IsPlayingGame)
        {
            return;
        }
        
        GameManager.TriggerManagerObj.EnterTrigger(other);
    }

    /// <summary>
    /// The flags are reasserted every frame inside a boundary, so they return after a Reset clears
    /// them.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if(!GameManager.IsPlayingGame)
        {
            return;
        }
        
        string tag = other.tag;
        Truck truck = GameManager.TruckObj;
        if (tag == "LeftBoundary")
        {
            truck.CollidingOnLeft = true;
        }
        else if(tag == "RightBoundary")
        {
            truck.CollidingOnRight = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if(!GameManager.IsPlayingGame)
        {
            return;
        }

        string tag = other.tag;
        Truck truck = GameManager.TruckObj;
        if (tag == "LeftBoundary")
        {
            truck.CollidingOnLeft = false;
        }
        else if(tag == "RightBoundary")
        {
            truck.CollidingOnRight = false;
        }

    }
	
	/// <summary>
	/// Trees and rocks score damageObjValue and spawn an explosion at the first contact point;
	/// "Damage" tagged colliders do neither.
	/// </summary>
	void DestroyPinata(string tag, Collision collisionInfo)
	{
		//Destroy the pinata
		if (tag == "Tree" || tag == "Rock")
        {
			GameManager.GameStatsObj.BreakPinata(GameManager.GameStatsObj.damageObjValue);
		}
        
        if (tag == "Tree")
        {
            GameManager.PoolManagerObj.ActivateTreeExplosion(collisionInfo.contacts[0].point);
        }
        else if(tag == "Rock")
        {
            GameManager.PoolManagerObj.ActivateRockExplosion(collisionInfo.contacts[0].point);
        }
	}

    void PausePhysics()
    {
        rigidbody.Sleep();
    }

    void ResumePhysics()
    {
        rigidbody.WakeUp();
    }

    /// <summary>
    /// Acts only once the game state is DIED; constraints are released, and the launch force is
    /// added only for COLLISION deaths.
    /// </summary>
    public override void Die()
    {
        if (GameManager.Instance.currState == GameManager.GameState.DIED)
        {
            base.Die();
            rigidbody.constraints = DYING_ANIM_CONSTRAINTS;
            if (GameManager.DiedFrom == GameManager.CauseOfDeath.COLLISION)
            {
                ApplyDeathForce();
            }
        }
    }

    /// <summary>
    /// ForceMode.Acceleration ignores mass, so the body gets the same upward and forward throw and
    /// spin whatever its Rigidbody settings.
    /// </summary>
    void ApplyDeathForce()
    {
        rigidbody.AddForce(new Vector3(0, 50, 3000), ForceMode.Acceleration);
        rigidbody.angularVelocity = new Vector3(1, 15, 5);
    }

}
