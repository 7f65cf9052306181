using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is the core manager. Pretty much everything goes through it.
/// It is created on first access and keeps references to the other,
/// smaller managers like GUIManager, PowerUpManager, etc.
/// </summary>
public class GameManager : MonoBehaviour 
{
    public enum GameState
    {
        SPLASH,
        MAIN_MENU,
        TUTORIAL_PART_1,
        TUTORIAL_PART_2,
        TUTORIAL_PART_3,
        TUTORIAL_PART_4,
        GAME,
        GAME_PAUSE,
        DEATH_PENDING_TOOL_KIT,
        DIED,
        NONE
    }

    public enum CauseOfDeath
    {
        NONE,
        COLLISION,
        FALLING,
        DEATH_TRIGGER
    }

    private static GameManager instance;
    private Transform managerContainer;

    // These need to be updated in the Update()
    private GameState lastFrameState;
    private GameState currFrameState;

    public GameState currState;
    // The tutorial part or GAME that Resume and UseToolKit go back to.
    private GameState playState;
    private bool completedTutorial;

    private CauseOfDeath causeOfDeathPendingToolKit;
    private CauseOfDeath diedFrom;

    // Managers
    private IntensityManager intensityManagerObj;
    private GameStats gameStatsObj;
    private GUIManager guiManagerObj;
    private HUDManager hudManagerObj;
    private StoreGUI storeGUIObj;
    private PowerUpManager powerUpManagerObj;
    private SingleUseSelector singleUseSelector;
    private TerrainManager terrainManagerObj;
    private Truck truckObj;
    private TriggerManager triggerManagerObj;
    private PoolManager poolManagerObj;

    private Dictionary<string, GameManaged> managedObjects;

    // Time played
    private float timePlayed;

    // Run Number
    private int numofgamesplayed;

    private int gamesThisSession;


    //---------------------------------
    // Initialization
    //---------------------------------

    /// <summary>
    /// Creates and inits this GameManager on first access,
    /// and then loads our Main Menu.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if ( instance == null )
            {
                instance = new GameObject("GameManager").AddComponent<GameManager>();
                // Initialization runs right after creation, so any static accessor used during it
                // (ManagerContainer, GUIManagerObj) hits this same instance instead of creating a
                // second one.
                instance.InitializeGameManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// The transform that holds all the managers.
    /// </summary>
    public static Transform ManagerContainer
    {
        get { return Instance.managerContainer; }
    }
    /// <summary>
    /// The state of the previous frame.
    /// </summary>
    public static GameState LastFrameState
    {
        get { return Instance.lastFrameState; }
    }

    public static GameState CurrFrameState
    {
        get { return Instance.currFrameState; }
    }
    public static bool IsPlayingGame
    {
        get
        {
            return Instance.currFrameState == GameState.TUTORIAL_PART_1 ||
                   Instance.currFrameState == GameState.TUTORIAL_PART_2 ||
                   Instance.currFrameState == GameState.TUTORIAL_PART_3 ||
                   Instance.currFrameState == GameState.TUTORIAL_PART_4 ||
                   Instance.currFrameState == GameState.GAME;
        }
    }
    public static bool IsInTutorial
    {
        get
        {
            return Instance.currFrameState == GameState.TUTORIAL_PART_1 ||
                   Instance.currFrameState == GameState.TUTORIAL_PART_2 ||
                   Instance.currFrameState == GameState.TUTORIAL_PART_3 ||
                   Instance.currFrameState == GameState.TUTORIAL_PART_4;
        }
    }
    public static bool Died
    {
        get
        {
            return Instance.currFrameState == GameState.DEATH_PENDING_TOOL_KIT ||
                   Instance.currFrameState == GameState.DIED;
        }
    }

    /// <summary>
    /// Returns why the player died, NONE until a run has ended.
    /// </summary>
    public static CauseOfDeath DiedFrom
    {
        get { return Instance.diedFrom; }
    }
    
    /// <summary>
    /// Getter and setter for the IntensityManager object, which gets initialized there.
    /// </summary>
    public static IntensityManager IntensityManagerObj
    {
        get { return Instance.intensityManagerObj; }
        set
        {
            if (Instance.intensityManagerObj == null)
                Instance.intensityManagerObj = value;
            else
                Debug.LogError("Multiple IntensityManagers!");
        }
    }
    
    /// <summary>
    /// Getter and setter for the GameStats object, which gets initialized there.
    /// This is the object that keeps things like lives, money and distance.
    /// </summary>
    public static GameStats GameStatsObj
    {
        get { return Instance.gameStatsObj; }
        set 
        {
            if ( Instance.gameStatsObj == null )
                Instance.gameStatsObj = value;
            else
                Debug.LogError( "Multiple GameStats instances!" );
        }
    }
    
    /// <summary>
    /// Getter and setter for the GUIManager object, which gets initialized there.
    /// </summary>
    public static GUIManager GUIManagerObj
    {
        get { return Instance.guiManagerObj; }
        set 
        {
            if ( Instance.guiManagerObj == null )
                Instance.guiManagerObj = value;
            else
                Debug.LogError( "Multiple GUIManagers!" );
        }
    }

    /// <summary>
    /// Getter and setter for the HUDManager object, which gets initialized there.
    /// </summary>
    public static HUDManager HUDManagerObj
    {
        get { return Instance.hudManagerObj; }
        set 
        {
            if ( Instance.hudManagerObj == null )
                Instance.hudManagerObj = value;
            else
                Debug.LogError( "Multiple HUDManagers!" );
        }
    }

    /// <summary>
    /// Getter and setter for the StoreGUI object, which gets initialized there.
    /// </summary>
    public static StoreGUI StoreGUIObj
    {
        get { return Instance.storeGUIObj; }
        set 
        {
            if ( Instance.storeGUIObj == null )
                Instance.storeGUIObj = value;
            else
                Debug.LogError( "Multiple StoreGUIs!" );
        }
    }

    /// <summary>
    /// Getter and setter for the PowerUpManager object, which gets initialized there.
    /// </summary>
    public static PowerUpManager PowerUpManagerObj
    {
        get { return Instance.powerUpManagerObj; }
        set 
        {
            if ( Instance.powerUpManagerObj == null )
                Instance.powerUpManagerObj = value;
            else
                Debug.LogError( "Multiple PowerUpManagers!" );
        }
    }

    /// <summary>
    /// Getter and setter for the SingleUseSelector object, which gets initialized there.
    /// </summary>
    public static SingleUseSelector SingleUseSelectorObj
    {
        get { return Instance.singleUseSelector; }
        set 
        {
            if (Instance.singleUseSelector == null)
                Instance.singleUseSelector = value;
            else
                Debug.LogError("Multiple SingleUseSelectors!");
        }
    }

    /// <summary>
    /// Getter and setter for the TerrainManager object, which gets initialized there.
    /// </summary>
    public static TerrainManager TerrainManagerObj
    {
        get { return Instance.terrainManagerObj; }
        set 
        {
            if (Instance.terrainManagerObj == null)
                Instance.terrainManagerObj = value;
            else
                Debug.LogError("Multiple TerrainManagers!");
        }
    }

    /// <summary>
    /// Getter and setter for the Truck object, which gets initialized there.
    /// </summary>
    public static Truck TruckObj
    {
        get { return Instance.truckObj; }
        set 
        {
            if (Instance.truckObj == null)
                Instance.truckObj = value;
            else
                Debug.LogError("Multiple Trucks!");
        }
    }

    /// <summary>
    /// Getter and setter for the TriggerManager object, which gets initialized there.
    /// </summary>
    public static TriggerManager TriggerManagerObj
    {
        get { return Instance.triggerManagerObj; }
        set 
        {
            if (Instance.triggerManagerObj == null)
                Instance.triggerManagerObj = value;
            else
                Debug.LogError("Multiple TriggerManagers!");
        }
    }

    /// <summary>
    /// Getter and setter for the PoolManager object, which gets initialized there.
    /// </summary>
    public static PoolManager PoolManagerObj
    {
        get { return Instance.poolManagerObj; }
        set 
        {
            if (Instance.poolManagerObj == null)
                Instance.poolManagerObj = value;
            else
                Debug.LogError("Multiple PoolManagers!");
        }
    }

    /// <summary>
    /// Getter and setter for the Dictionary of managed objects, which retrieved and stored here.
    /// </summary>
    public static Dictionary<string, GameManaged> ManagedObjects
    {
        get { return Instance.managedObjects; }
        set { Instance.managedObjects = value; }
    }

    
    // Run Number
    public int NumOfGamesPlayed
    {
        get { return Instance.numofgamesplayed; }
        set { Instance.numofgamesplayed = value; }
    }

    public static string numOfGamesPlayed
    {
        get { return "" + Instance.numofgamesplayed; }
    }

    
    /// <summary>
    /// Initialize this manager and load the Main Menu.
    /// </summary>
    private void InitializeGameManager()
    {
        // A GameObject tagged "ManagerContainer" must already be in the scene; if none is found,
        // .transform throws on a null result and the manager is left only partly set up.
        managerContainer = GameObject.FindGameObjectWithTag( "ManagerContainer" ).transform;
        transform.parent = ManagerContainer;

        managedObjects = new Dictionary<string, GameManaged>();

        // This only sets currState to MAIN_MENU; the managed objects are initialized in a later
        // Update, once the state change is seen.
        LoadMainMenu();
    }

    private void InitializeMainMenu()
    {
        GUIManagerObj.UpdateHighScore();
        InitializeManagedObjects();
    }

    private void InitializeManagedObjects()
    {
        //Mute music while managed objects are being initialized.
        SoundManager.Mute();

        // The keys must already be registered by each object's Start; a missing key throws
        // KeyNotFoundException. The order is kept because later objects may read values set up by
        // earlier ones.
        ManagedObjects[ "IntensityManager" ].Initialize();
        ManagedObjects[ "TriggerTurnAnimation" ].Initialize();
        ManagedObjects[ "TruckBody" ].Initialize();
        ManagedObjects[ "Truck" ].Initialize();
        ManagedObjects[ "TerrainManager" ].Initialize();
        ManagedObjects[ "PowerUpManager" ].Initialize();
        // GameStats is initialized after IntensityManager and PowerUpManager, and it resets the
        // run time that CurrIntensity is computed from.
        ManagedObjects[ "GameStats" ].Initialize();
        ManagedObjects[ "HUDManager" ].Initialize();
        ManagedObjects[ "StoreGUI" ].Initialize();

        SoundManager.Unmute();
    }


    //---------------------------------
    // Scene cycling
    //---------------------------------

    /// <summary>
    /// Updates the last state and the time played.
    /// </summary>
    private void Update() 
    {
        // Both frame states are copied once per frame so every reader sees one consistent pair;
        // currState may change several times within a frame, but only the value here counts.
        lastFrameState = currFrameState;
        currFrameState = currState;

        switch ( currFrameState )
        {
            // Set up the game once the user loads the main menu
            case GameState.MAIN_MENU:
            {
                // Initialization runs only on the frame MAIN_MENU is entered, not on every frame
                // spent in the menu.
                if ( lastFrameState != GameState.MAIN_MENU )
                    InitializeMainMenu();

                break;
            }
        }

        if ( IsPlayingGame )
            timePlayed += Time.deltaTime;
    }

    private void Start()
    {
        // Without the key, completedTutorial stays false, so a first launch starts in the
        // tutorial.
        if ( PlayerPrefs.HasKey( "completedTutorial" ) )
        {
            int toggle = StatsManager.Instance.GetInt( "completedTutorial" );
            if ( toggle == 1 )
                completedTutorial = true;
            else
                completedTutorial = false;
        }

        NumOfGamesPlayed = StatsManager.Instance.GetInt( "numOfGamesPlayed" );
        // This holds the count at launch, so the run count sent on quit is the number of runs
        // played this session.
        gamesThisSession = NumOfGamesPlayed;
    }
    /// <summary>
    /// This should only be called after the begin sound.
    /// </summary>
    public static void StartGame()
    {
        Instance.timePlayed = 0;
        SoundManager.BGMVolumeUp();
        SoundManager.PlaySFX( GameManager.TruckObj.AUDIO_EngineIdle, true );
        SoundManager.PlaySFX( GameManager.TruckObj.AUDIO_TruckStart, false );

        switch ( StatsManager.Instance.GetInt( "SelectedCharacter" ) )
        {
        case 1:
            PlayStart( GameManager.TruckObj.AUDIO_Start_Alex );
            break;
            
        case 2:
            PlayStart( GameManager.TruckObj.AUDIO_Start_Hugh );
            break;
            
        case 3:
            PlayStart( GameManager.TruckObj.AUDIO_Start_Lisa );
            break;
            
        default:
            PlayStart( GameManager.TruckObj.AUDIO_Start_Default );
            break;
        }

        SingleUseManager.StartGame();

        // After the tutorial is finished, the tutorial parts are skipped and the single-use picker
        // is offered at the start of the run.
        if ( Instance.completedTutorial )
        {
            Instance.currState = GameState.GAME;
            SingleUseSelectorObj.PopUp(); 
        }
        else
        {
            Instance.currState = GameState.TUTORIAL_PART_1;
            // Saving 0 also creates the key, so later launches take the HasKey branch.
            StatsManager.Instance.SaveInt( "completedTutorial", 0 );
        }

        // The cause is cleared on every start, so DiedFrom reads NONE until the next Die.
        Instance.diedFrom = CauseOfDeath.NONE;

        // completedTutorial is checked after the state branch and is not changed by it, so the
        // analytics label matches the branch that was taken.
        if ( Instance.completedTutorial )
            GoogleAnalyticsHelper.LogPage( "&GameNumber=" + numOfGamesPlayed + "&Start=NotFirstTime" );
        else
            GoogleAnalyticsHelper.LogPage( "&GameNumber=" + numOfGamesPlayed + "&Start=FirstTime" );
    }
    /// <summary>
    /// Each call moves forward one tutorial part. Any state other than parts 1 to 3, including
    /// GAME, lands in GAME and marks the tutorial as done.
    /// </summary>
    public static void ProgressTutorial()
    {
        if ( Instance.currState == GameState.TUTORIAL_PART_1 )
            Instance.currState = GameState.TUTORIAL_PART_2;
        else if ( Instance.currState == GameState.TUTORIAL_PART_2 )
            Instance.currState = GameState.TUTORIAL_PART_3;
        else if ( Instance.currState == GameState.TUTORIAL_PART_3 )
            Instance.currState = GameState.TUTORIAL_PART_4;
        else
        {
            Instance.currState = GameState.GAME;
            Instance.completedTutorial = true;
            StatsManager.Instance.SaveInt( "completedTutorial", 1 );
            // Distance covered during the tutorial is dropped, so the real run is counted from
            // zero.
            GameManager.GameStatsObj.ResetDistance();
        }
    }

    /// <summary>
    /// Changes the state to Game Pause, keeping the tutorial part or game for Resume,
    /// lowers the background music,
    /// and dismisses the single use selector.
    /// </summary>
    public static void Pause()
    {
        if ( Instance.currState >= GameState.TUTORIAL_PART_1 && Instance.currState <= GameState.GAME )
            Instance.playState = Instance.currState;
        Instance.currState = GameState.GAME_PAUSE;
        SoundManager.BGMVolumeDown();
        GameManager.SingleUseSelectorObj.Dismiss();
    }

    /// <summary>
    /// Goes back to the tutorial part or game that was paused, and raises the background music back up.
    /// </summary>
    public static void Resume()
    {
        Instance.currState = Instance.playState;
        SoundManager.BGMVolumeUp();
    }

    /// <summary>
    /// Called when the user gets hit, falls or collides,
    /// and gives them a chance to use the Tool Kit.
    /// </summary>
    public static void RequestToDie( CauseOfDeath causeOfDeath )
    {
        // Calls that arrive while a death is pending or finished are ignored, so several hits in a
        // row open only one tool kit popup.
        if ( Instance.currState == GameState.DEATH_PENDING_TOOL_KIT || Instance.currState == GameState.DIED )
            return;

        // The cause is only held here. It is copied to diedFrom when Die confirms the death, so
        // using the tool kit leaves DiedFrom untouched.
        Instance.causeOfDeathPendingToolKit = causeOfDeath;
        Instance.playState = Instance.currState;
        Instance.currState = GameState.DEATH_PENDING_TOOL_KIT;
        GameManager.SingleUseSelectorObj.PopUpToolKit();
    }

    /// <summary>
    /// Puts the truck back at its spawn point and resumes the tutorial part or game it died in.
    /// </summary>
    public static void UseToolKit()
    {
        Instance.currState = Instance.playState;
        GameManager.TruckObj.ResetFromSpawnPoint();
    }

    /// <summary>
    /// Called when the tool kit popup is not used.
    /// </summary>
    public static void RejectToolKit()
    {
        Instance.Die();
    }

    private void SubmitTracking(int newDistance, int newCoins)
    {
        TrackingContainer.Instance.RunTime = Instance.timePlayed;
        TrackingContainer.Instance.Distance = newDistance;
        TrackingContainer.Instance.Coins = newCoins;

        TrackingContainer.Instance.PlowRank = GameManager.PowerUpManagerObj.PowerUps[PowerUp.Type.PLOW].Rank;
        TrackingContainer.Instance.GoldrushRank = GameManager.PowerUpManagerObj.PowerUps[PowerUp.Type.GOLDRUSH].Rank;
        TrackingContainer.Instance.GutsRank = GameManager.PowerUpManagerObj.PowerUps[PowerUp.Type.GUTS].Rank;
        TrackingContainer.Instance.Character = StatsManager.Instance.GetInt("SelectedCharacter");

        TrackingContainer.SubmitTracking(NumOfGamesPlayed);

        // The count goes up only after the tracking is submitted, so each run is reported under
        // its zero-based index.
        NumOfGamesPlayed++;
        TrackingContainer.ClearValues();
    }

    /// <summary>
    /// Changes the state to Died, and saves the stats.
    /// </summary>
    private void Die()
    {
        // This guard stops a second death from submitting stats, tracking or sounds again.
        if ( Instance.currState != GameState.DIED )
        {
            Instance.currState = GameState.DIED;

            Instance.diedFrom = Instance.causeOfDeathPendingToolKit;

            // Analytics Tracking
            SubmitTracking( (int)GameManager.GameStatsObj.GUIDistance, GameManager.GameStatsObj.MoneyThisRun );

            int newDistance = (int) GameManager.GameStatsObj.GUIDistance;
            int newCoins = GameManager.GameStatsObj.MoneyThisRun;

            // A run that died in the tutorial is not submitted.
            if ( Instance.playState == GameState.GAME )
                StatsManager.Instance.Submit( newDistance, newCoins );

            // play the crash sound
            // don't play it if the user died from falling
            if ( Instance.diedFrom != CauseOfDeath.FALLING )
                SoundManager.PlaySFX( GameManager.TruckObj.AUDIO_Crash_Heavy, false );


            SoundManager.StopSFXLoop();
            SoundManager.BGMVolumeDown();
            
            SoundManager.PlayVOX( GameManager.TruckObj.AUDIO_End, false );

            // Invoke Death on all managed objects
            foreach ( GameManaged managedObject in ManagedObjects.Values )
                managedObject.Die();
        }
    }

    
    /// <summary>
    /// Re-initializes all managed objects and starts a new game.
    /// </summary>
    public static void RestartGame() 
    {
        // Objects are re-initialized before StartGame so stats and lives are reset before the
        // state becomes playable again.
        Instance.InitializeManagedObjects();
        StartGame();
    }

    public static void LoadMainMenu()
    {
        Instance.currState = GameState.MAIN_MENU;

        //Killing all sounds when going to main menu.
        if ( GameManager.TruckObj )
        {
            SoundManager.StopSFXLoop();
        }
    }

    private static void PlayStart( AudioClip _clip )
    {
        // Random.Range with int bounds excludes the upper bound, so this picks 0 to 2. Each case
        // has a one-in-three chance, and 2 plays no start line.
        switch ( Random.Range( 0, 3 ) )
        {
            case 0:
                SoundManager.PlayVOX( _clip, false );
                break;
            case 1:
                SoundManager.PlayVOX( GameManager.TruckObj.AUDIO_Start_Default, false );
                break;
        }
    }

    private void OnApplicationQuit()
    {
        //Saving the total Number Of Games Played
        StatsManager.Instance.SaveInt( "numOfGamesPlayed", NumOfGamesPlayed );


        //Registering an app end tracking
        GoogleAnalyticsHelper.LogPage( "&AppEnd=" + Screen.currentResolution.width + "_" + Screen.currentResolution.height + "_" + Screen.width + "_" + Screen.height + "&NumberOfRunsThisSession=" + ( NumOfGamesPlayed - gamesThisSession ) + "" );
    }
}
