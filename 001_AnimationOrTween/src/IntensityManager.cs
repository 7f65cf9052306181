using UnityEngine;

/// <summary>
/// Computes the Intensity between 0.0 and 1.0 based on the time the user
/// has been on the main game track for. This can be used to control enemy speed,
/// the spacing of projectiles, the likelihood spawning certain trigger objects,
/// etc.
/// </summary>
public class IntensityManager : GameManaged
{
    public float startingMinInterval;
    public float startingMaxInterval;
    public float finalMinInterval;
    public float finalMaxInterval;

    public float finalIntensityTime;

    public float startingHardTileChance;
    public float finalHardTileChance;

    public float startingBaseSpeed;
    public float finalBaseSpeed;
    private float currMaxBaseSpeed;

    public float startingPowerUpChance;
    public float finalPowerUpChance;

    public int powerUpChancePerRank;
    public int luckyChancePercent;


    /// <summary>
    /// The minimum interval, interpolated between the starting and final values.
    /// </summary>
    public float CurrMinInterval
    {
        get
        {
            return Mathf.Lerp( startingMinInterval, finalMinInterval, CurrIntensity );
        }
    }

    /// <summary>
    /// The maximum interval, interpolated between the starting and final values.
    /// </summary>
    public float CurrMaxInterval
    {
        get
        {
            return Mathf.Lerp( startingMaxInterval, finalMaxInterval, CurrIntensity );
        }
    }

    /// <summary>
    /// Computes a value between 0.0 and 1.0 based on the time of the current run.
    /// </summary>
    public float CurrIntensity
    {
        get
        {
            // This reaches 1 at finalIntensityTime seconds of counted run time and stays there.
            // Example: 30 s of 60 gives 0.5.
            return Mathf.Min( 1, GameManager.GameStatsObj.TimeThisRun / finalIntensityTime );
        }
    }

    /// <summary>
    /// The percentage chance that a hard tile will spawn.
    /// </summary>
    public float CurrHardTileChance
    {
        get
        {
            // Chances are clamped to percentages from 0 to 100 before interpolating, so inspector
            // values outside that range are capped.
            float minHardTileChance = Mathf.Clamp( startingHardTileChance, 0, 100 );
            float maxHardTileChance = Mathf.Clamp( finalHardTileChance, 0, 100 );

            return Mathf.Lerp( minHardTileChance, maxHardTileChance, CurrIntensity );
        }
    }

    /// <summary>
    /// The base speed of the Truck relative to its background movement.
    /// </summary>
    public float CurrBaseSpeed
    {
        get
        {
            return Mathf.Lerp( startingBaseSpeed, currMaxBaseSpeed, CurrIntensity );
        }
    }

    /// <summary>
    /// Chance there'll be a powerup.
    /// </summary>
    public float CurrPowerUpChance
    {
        get
        {
            int totalRanks = GameManager.PowerUpManagerObj.TotalRanks;

            // Each owned power-up rank raises both ends of the curve. Example: start 10, 4 ranks,
            // 5 per rank gives 30.
            float minChance = Mathf.Clamp( startingPowerUpChance + ( totalRanks * powerUpChancePerRank ), 0, 100 );
            float maxChance = Mathf.Clamp( finalPowerUpChance + ( totalRanks * powerUpChancePerRank ), 0, 100 );

            return Mathf.Lerp( minChance, maxChance, CurrIntensity );
        }
    }


    //---------------------------------
    // Initialization
    //---------------------------------
    private void Start()
    {
        GameManager.IntensityManagerObj = this;

        GameManager.ManagedObjects.Add( "IntensityManager", this );
    }

    public override void Initialize()
    {
        base.Initialize();
        UpdateMaxSpeed();
    }

    public void UpdateMaxSpeed()
    {
        // The top speed is copied here on each Initialize, so changes to finalBaseSpeed take
        // effect the next time Initialize runs.
        currMaxBaseSpeed = finalBaseSpeed;
    }
}
