using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This manages the character's lives, distance, time and money
/// over a single attempt. The Truck passes in values relative to the world,
/// and this object returns values relative to the in-game GUI (for distance and money).
/// Other objects interact with this guy frequently in order to grab
/// values for their displays.
/// </summary>
public class GameStats : GameManaged 
{
    /// <summary>
    /// Lives are reset to 1 at the start of each run, so a single TakeDamage call ends the run
    /// unless AddLives was called first.
    /// </summary>
    private const int STARTING_LIVES = 1;
    private const int STARTING_LIVES_PLUS_ONE = 2;
    
    public const int DAMAGE = 1;

    // if the user dies from a collision instead of from falling, check his lives
    private int currLives;
    // The distance is a float so it can smoothly be converted to GUI meters or GUI centimeters/feet
    private float distanceThisRun;

    public int notifyDistance; // every notifyDistance units, you get a notification
    private float distanceSinceNotification;
    public UILabel distanceNotifierLabel;
    public UIButtonTween distanceNotifierTrigger;

    public UILabel milestoneNotifierLabel;
    public UIButtonTween milestoneNotifierTrigger;


    public float WorldToGUIDistance;    // system specific
    public string distanceUnit;

    private float timeThisRun;

    public int coinValue;
    public int gemValue;
    public int damageObjValue;

    private int money;

    private int moneyThisRun;
    private int moneyThisSection;   // used in the tutorial
    private int cashMultiplier;     // set when the player uses the $ multiplier

    public string moneyUnit;

    public float pinataCoinDelay;
    private EggTimer pinataCoinTimer;
    private int pinataCoinsLeft;

    public List<GameObject> coinPickupAnimations;
    private int currentCoinIndex = 0;


    /// <summary>
    /// Returns the lives the player has left.
    /// </summary>
    public int CurrLives
    {
        get { return currLives; }
    }

    /// <summary>
    /// Distance the player has traveled, as used in the game.
    /// </summary>
    public float WorldDistance
    {
        get { return distanceThisRun; }
    }

    /// <summary>
    /// Distance the player has traveled, according to how it's perceived in the GUI.
    /// </summary>
    public float GUIDistance
    {
        // Example: with WorldToGUIDistance 0.5, a world distance of 300 reads as 150 in the GUI.
        get { return distanceThisRun * WorldToGUIDistance; }
    }


    /// <summary>
    /// The time played in the current run.
    /// </summary>
    public float TimeThisRun
    {
        get { return timeThisRun; }
    }

    /// <summary>
    /// The amount of money the player has in the game.
    /// </summary>
    public int Money
    {
        get { return money; }
        set
        {
            money = value;
            // Every assignment saves at once and refreshes the store. The Start assignment happens
            // before the store may be registered, so StoreGUIObj has to exist by then.
            StatsManager.Instance.SaveInt( "money", value );
            GameManager.StoreGUIObj.UpdateTotalMoney();
        }
    }

    /// <summary>
    /// The money collected in the current run.
    /// </summary>
    public int MoneyThisRun
    {
        get { return moneyThisRun; }
        set
        {
            moneyThisRun = value;
            GameManager.HUDManagerObj.UpdateCollectedMoney();
        }
    }


    //---------------------------------
    // Initialization
    //---------------------------------
    private void Start()
    {
        GameManager.GameStatsObj = this;

        GameManager.ManagedObjects.Add( "GameStats", this );

        int prevMoney = StatsManager.Instance.GetInt( "money" );
        // Money is set through the property, so the loaded value is written back and the store
        // display is refreshed.
        Money = prevMoney;

        pinataCoinTimer = new EggTimer();
    }

    public override void Initialize()
    {
        base.Initialize();

        InitializeLives();
        UpdateCashMultiplier();
        ResetDistance();

        timeThisRun = 0;
        MoneyThisRun = 0;

        pinataCoinTimer.Stop();
        pinataCoinsLeft = 0;
    }

    public void InitializeLives()
    {
        currLives = STARTING_LIVES;
    }

    public void UpdateCashMultiplier()
    {
        cashMultiplier = 1;

        // The multiplier is recomputed only here, from Initialize; turning on the money item in
        // the middle of a run does not change it until the next run.
        if ( SingleUseManager.SingleUseItems[SingleUse.Type.MONEY].IsActive )
            cashMultiplier *= 2;
    }


    /// <summary>
    /// If we're playing the game, we update the time,
    /// granted no power-up or reward is running.
    /// Also pays out pending pinata coins.
    /// </summary>
    void Update()
    {
        PowerUpManager powerUpManager = GameManager.PowerUpManagerObj;
        // Run time, and with it intensity, stops during the tutorial, pause, and any active
        // power-up or reward.
        if ( GameManager.CurrFrameState == GameManager.GameState.GAME &&
           powerUpManager.CurrentPowerUp == PowerUp.Type.NONE && powerUpManager.CurrentReward == PowerUp.Type.NONE )
        {
            timeThisRun += Time.deltaTime;
        }

        if ( pinataCoinsLeft > 0 )
        {
            pinataCoinTimer.Update();

            // One coin is paid out per pinataCoinDelay seconds until the queue is empty. Each
            // payout goes through PickUpMoney, so it counts with the multiplier.
            if ( pinataCoinTimer.JustFinished )
            {
                PickUpMoney( "Money" );
                pinataCoinsLeft--;

                pinataCoinTimer.Set( pinataCoinDelay );
            }
        }
    }

    public void BreakPinata( int pinataCoins )
    {
        pinataCoinsLeft += pinataCoins;
        // Breaking a pinata while coins are still pending adds to the queue and restarts the
        // delay.
        pinataCoinTimer.Set( pinataCoinDelay );
    }


    /// <summary>
    /// Adds the value of the picked up coin or gem, times the cash multiplier,
    /// plays the pickup animation and sound, and progresses the tutorial.
    /// </summary>
    public void PickUpMoney( string tag )
    {
        // Any tag other than "MoneyGem" is worth coinValue, including tags the code does not list.
        int coinsToAdd = tag == "MoneyGem" ? gemValue : coinValue;
        int multCoinsToAdd = cashMultiplier * coinsToAdd;
        MoneyThisRun += multCoinsToAdd;

        if ( tag == "Money" || tag == "MoneyLeft" ||
           tag == "MoneyRight" || tag == "MoneyBoost" )
        {
            if ( coinPickupAnimations != null && coinPickupAnimations.Count > 0 )
            {
                coinPickupAnimations[currentCoinIndex].SendMessage( "OnClick" );
                currentCoinIndex++;
                // The animations are reused round-robin. Example: with 3 entries the index goes 0,
                // 1, 2, 0.
                if ( currentCoinIndex == coinPickupAnimations.Count )
                    currentCoinIndex = 0;
            }
        }


        // Only coins of the type each tutorial part teaches count toward moving on.
        if ( tag == "MoneyLeft" && GameManager.CurrFrameState == GameManager.GameState.TUTORIAL_PART_1 )
            moneyThisSection += multCoinsToAdd;
        else if ( tag == "MoneyRight" && GameManager.CurrFrameState == GameManager.GameState.TUTORIAL_PART_2 )
            moneyThisSection += multCoinsToAdd;
        else if ( tag == "MoneyBoost" && GameManager.CurrFrameState == GameManager.GameState.TUTORIAL_PART_3 )
            moneyThisSection += multCoinsToAdd;

        // amount of money that needs to be picked up to get to the next tutorial level
        if ( GameManager.IsInTutorial && moneyThisSection > 3 )
        {
            GameManager.ProgressTutorial();
            moneyThisSection = 0;
        }

        if ( tag == "MoneyGem" )
            SoundManager.PlaySFX( GameManager.TruckObj.AUDIO_Collect_Gems, false );
        else
            SoundManager.PlaySFX( GameManager.TruckObj.AUDIO_Collect_Cash, false );
    }


    /// <summary>
    /// Adds the given number of lives.
    /// </summary>
    public void AddLives( int number )
    {
        currLives += number;
    }


    /// <summary>
    /// Takes one life. If our lives go to zero, we request to die.
    /// </summary>
    public void TakeDamage()
    {
        currLives--;
        // A single call can take lives below zero; further calls are ignored once a death is
        // pending.
        if ( currLives <= 0 )
            GameManager.RequestToDie( GameManager.CauseOfDeath.COLLISION );
    }


    /// <summary>
    /// Invoked by GameManager when the death state has been reached.
    /// Clears the lives unless the Guts power-up is currently active.
    /// </summary>
    public override void Die()
    {
        // Calls before the DIED state is reached do nothing, so the pending tool kit state keeps
        // the current lives.
        if ( GameManager.Instance.currState == GameManager.GameState.DIED )
        {
            base.Die();

            PowerUp guts = GameManager.PowerUpManagerObj.PowerUps[ PowerUp.Type.GUTS ];
            if ( !guts.IsActive )
                currLives = 0;
        }
    }


    /// <summary>
    /// Adds the given world distance travelled, updates the HUD,
    /// and shows a distance notification when it's time.
    /// </summary>
    public void AddDistanceThisRun( float worldDistance )
    {
        // add world distance traveled 
        distanceThisRun += worldDistance;

        // also update the HUD
        GameManager.HUDManagerObj.UpdateDistance();

        // Distance notifications are skipped in the tutorial, and distance added there is not
        // counted toward the next notification.
        if ( GameManager.IsInTutorial )
            return;

        // add notification distance traveled
        distanceSinceNotification += worldDistance;

        // see if it's time to make a notification
        if ( distanceSinceNotification >= notifyDistance )
        {
            // This rounds down to a multiple of notifyDistance. Example: with notifyDistance 100
            // and distance 257.3, it shows 200 times WorldToGUIDistance, in GUI units like the HUD.
            // notifyDistance must not be 0 or the division throws.
            int newNotificationDistance = (int)( (int)distanceThisRun / notifyDistance * notifyDistance * WorldToGUIDistance );

            distanceNotifierLabel.text = newNotificationDistance.ToString() + distanceUnit;

            distanceNotifierTrigger.SendMessage( "OnClick" );

            // The counter is reset to zero instead of having notifyDistance taken off, so any
            // overshoot is lost and later notifications drift later.
            distanceSinceNotification = 0;
        }
    }

    public void NotifyMilestone()
    {
        int newNotificationDistance = StatsManager.Instance.GetInt( "realPrevRunDistance" );

        milestoneNotifierLabel.text = newNotificationDistance.ToString() + distanceUnit;

        milestoneNotifierTrigger.SendMessage( "OnClick" );
    }


    /// <summary>
    /// Restarts the distance.
    /// </summary>
    public void ResetDistance()
    {
        distanceThisRun = distanceSinceNotification = 0;
        GameManager.HUDManagerObj.UpdateDistance();
    }

}
