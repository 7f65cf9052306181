/*
 * Collects one run's stats in a lazily created singleton and sends them as one page view through
 * GoogleAnalyticsHelper. The Distance, Coins and RunTime setters recompute the coins-per-second
 * and coins-per-meter rates from the current fields, so these can be set in any order. ClearValues
 * zeroes everything, and SubmitTracking formats the fields into an ampersand-separated string.
 */
using UnityEngine;

/// <summary>
/// This class tracks the stats of each game played on the current powerups and characters available
/// then submits it to analytics for tracking
/// </summary>
public class TrackingContainer {
	private static TrackingContainer instance;
	
	//Distance and rewards
	int distance;
	int coins;
	float runTime;
	float coinsPerSecond;
	float coinsPerMeter;
	
	//Character
	int character;
	
	//powerup ranks
	int gutsRank;
	int goldrushRank;
	int plowRank;
	
	//number of powerup collected
	int gutsCollected;
	int goldrushCollected;
	int plowCollected;
	
	//single items collected
	bool leadUsed;
	bool doublecoinsUsed;
	bool toolkitUsed;
	
	//Accessor to this singleton
	public static TrackingContainer Instance {
		get {
            if (instance == null)
            {
                // instance is assigned before ClearValues runs, because ClearValues reads
                // Instance; with instance still null, that getter would create another object and
                // call ClearValues again without end.
                instance = new TrackingContainer();
                ClearValues();
            }
            return instance;
		}
	}
	
	//Vairables with property methods
	public int Distance {
		get {
			return distance;
		} set {
			distance = value;
			// A zero distance yields 0 instead of dividing by zero; for example, 150 coins over
			// 300 meters gives 0.5.
			coinsPerMeter = distance > 0 ? (float)coins / (float)distance: 0.0f;
		}
	}
	
	public int Coins {
		get {
			return coins;
		} set {
			coins = value;
			// coins is an int but runTime is a float, so this is float division: 30 coins over
			// 12.5 seconds gives 2.4.
			coinsPerSecond = runTime > 0.0f ? coins / runTime : 0.0f;
			coinsPerMeter = distance > 0 ? (float)coins / (float)distance: 0.0f;
		}
	}
	
	public float RunTime {
		get {
			return runTime;
		} set {
			runTime = value;
			coinsPerSecond = runTime > 0.0f ? coins / runTime : 0.0f;
		}
	}
	
	public float CoinsPerSecond {
		get {
			return coinsPerSecond;
		}
	}
	public float CoinsPerMeter {
		get {
			return coinsPerMeter;
		}
	}
	public int Character {
		get {
			return character;
		} set {
			character = value;
		}
	}
	
	public int GutsRank {
		get {
			return gutsRank;
		}set {
			gutsRank = value;
		}
	}
	
	public int GoldrushRank {
		get {
			return goldrushRank;
		}set {
			goldrushRank = value;
		}
	}
	
	public int PlowRank {
		get {
			return plowRank;
		} set {
			plowRank = value;
		}
	}
	
	public int GutsCollected {
		get {
			return gutsCollected;
		} set {
			gutsCollected = value;
		}
	}
	
	public int GoldrushCollected {
		get {
			return goldrushCollected;
		}set {
			goldrushCollected = value;
		}
	}
	
	public int PlowCollected {
		get {
			return plowCollected;
		} set {
			plowCollected = value;
		}
	}
	
	public bool LeadUsed {
		get {
			return leadUsed;
		} set {
			leadUsed = value;
		}
	}
	
	public bool DoublecoinsUsed {
		get {
			return doublecoinsUsed;
		} set {
			doublecoinsUsed = value;
		}
	}
	public bool ToolkitUsed {
		get {
			return toolkitUsed;
		} set {
			toolkitUsed = value;
		}
	}
	
	//clear all variables
	public static void ClearValues() {
		// Fields are written directly, bypassing the setters, so the two derived rates are reset
		// here explicitly too.
		Instance.distance = 0;
		Instance.coins = 0;
		Instance.runTime = 0.0f;
		Instance.coinsPerSecond = 0.0f;
		Instance.coinsPerMeter = 0.0f;
		Instance.character = 0;
		Instance.gutsRank = 0;
		Instance.goldrushRank = 0;
		Instance.plowRank = 0;
		Instance.gutsCollected = 0;
		Instance.goldrushCollected = 0;
		Instance.plowCollected = 0;
		Instance.leadUsed = false;
		Instance.doublecoinsUsed = false;
		Instance.toolkitUsed = false;
    }

    /// <summary>
    /// Submits all variables to the analytics service for tracking.
    /// </summary>
    public static void SubmitTracking(int numOfGamesPlayed)
    {
        string log = string.Empty;

        log += "&Distance=" + Instance.distance;
        log += "&Coins=" + Instance.coins;        
        // Taking the floor of the value times 1000 and dividing by 1000 truncates to three
        // decimals: 12.34567 becomes 12.345.
        log += "&RunTime=" + Mathf.Floor(Instance.runTime * 1000) / 1000;
        log += "&CoinsPerSecond=" + Mathf.Floor(Instance.coinsPerSecond * 1000) / 1000;
        log += "&CoinsPerMeter=" + Mathf.Floor(Instance.coinsPerMeter * 1000) / 1000;

        // Instance was already read above, so instance is set here; a character value outside 0 to
        // 3 adds no Character entry.
        switch (instance.character)
		{
		    case 0: log += "&Character=Default"; break;
			case 1: log += "&Character=Alex"; break;
			case 2: log += "&Character=Hugh"; break;
			case 3: log += "&Character=Lisa"; break;
		}
        
        log += "&GutsRank=" + Instance.gutsRank;
        log += "&GoldrushRank=" + Instance.goldrushRank;
        log += "&PlowRank=" + Instance.plowRank;
        
        log += "&GutsCollected=" + Instance.gutsCollected;
        log += "&GoldrushCollected=" + Instance.goldrushCollected;
        log += "&PlowCollect=" + Instance.plowCollected;
        
        // Booleans concatenate as True or False.
        log += "&LeadUsed=" + Instance.leadUsed;
        log += "&DoublecoinsUsed=" + Instance.doublecoinsUsed;
        log += "&ToolkitUsed=" + Instance.toolkitUsed;

        // LogPage forwards this as the page, which LogEvent escapes into the page title and
        // appends after the session value inside utmp.
        GoogleAnalyticsHelper.LogPage("&GameNumber=" + numOfGamesPlayed + "&End" + log);
    }
}
