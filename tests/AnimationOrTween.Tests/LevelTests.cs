// The host's levels built once inside this process, for what shows only inside it: the camera and effects, a coin pack
// paid by the test's own call, the device-key cipher, and rules of the game that need the level.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// One shared instance for every fact in LevelTests, made through IClassFixture, so the constructor
/// and Program.Start run once. State a fact leaves behind stays in place for the facts after it.
/// That is why several facts reset prefs, counts or held keys at their end.
/// </summary>
public class Level
{
    public Level()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Session.NewPrefs("completedTutorial", 1));
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Session.FreePort());
        Program.Start();
    }

    public string Run(params string[] commands)
    {
        // One writer collects the output of every command in order, so a caller can search the
        // text of several commands at once, as the "show" checks do.
        var output = new StringWriter();
        foreach (string command in commands)
            Program.Execute(command, output);
        return output.ToString();
    }

    /// <summary>Runs game time in steps until done holds; false after limit seconds.</summary>
    public bool Until(Func<bool> done, float limit)
    {
        // Each step runs 0.1 game seconds and then tests done, so a condition already true still
        // costs one step. A limit of 30 allows about 300 steps; the float sum can add or drop one.
        for (float t = 0; t < limit; t += 0.1f)
        {
            Run("wait 0.1");
            if (done())
                return true;
        }
        return false;
    }
}

/// <summary>
/// Facts that need a fresh run start with "release D" and a click on Restart, so they do not depend
/// on which fact ran before them.
/// </summary>
public class LevelTests : IClassFixture<Level>
{
    readonly Level level;

    public LevelTests(Level level)
    {
        this.level = level;
    }

    [Fact]
    public void ChaseCameraTrailerViewportAndEffectsFollowTheRun()
    {
        // With an item to offer, the selector's render handler turns its widgets and collider on.
        PlayerPrefs.SetInt("HeadStart_rank", 1);
        level.Run("release D", "click GUIManager Restart", "wait 0.1");
        GameObject selector = GameObject.Find("SingleUseSelector");
        Assert.True(selector.GetComponent<BoxCollider>().enabled);
        Assert.True(Levels.Labels.Find(label => label.name == "SelectorTitle").enabled);
        level.Run("wait 4");
        PlayerPrefs.SetInt("HeadStart_rank", 0);

        Transform truck = GameManager.TruckObj.transform, camera = Camera.main.transform;
        Vector3 look = (truck.position - camera.position).normalized, forward = camera.forward;
        // The dot product of two unit vectors is the cosine of their angle. Above 0.95, the
        // camera's forward stays within about 18 degrees of the line to the truck.
        Assert.True(look.x * forward.x + look.y * forward.y + look.z * forward.z > 0.95f);
        Assert.InRange(camera.position.y - truck.position.y, 3.5f, 4.5f);
        // Distance along z from the trailer's pivot to the truck. Restarting puts it at 14, as
        // ARestartTakesTheTilesBackPlain checks, and here it must stay between 11 and 14 after 4
        // seconds.
        float gap = truck.position.z - GameObject.Find("TrailerPivot").transform.position.z;
        Assert.InRange(gap, 11, 14);
        Assert.True(GameObject.Find("Trailer").transform.forward.z > 0.9f);
        Camera ui = GameObject.Find("UICamera").GetComponent<Camera>();
        // The UI camera must not cover the whole screen, and its orthographic size must match its
        // viewport height to 3 decimal places.
        Assert.True(ui.rect != new Rect(0, 0, 1, 1));
        Assert.Equal(ui.rect.height, ui.orthographicSize, 3);

        // A gem spins; taking it sets off an explosion whose debris goes first.
        Assert.True(level.Until(() => GameObject.Find("Gem(Clone)") != null, 30));
        Transform gem = GameObject.Find("Gem(Clone)").transform;
        float spin = gem.eulerAngles.y;
        level.Run("wait 0.1");
        // The yaw must change within 0.1 seconds; an equal angle fails.
        Assert.NotEqual(spin, gem.eulerAngles.y);
        Assert.True(level.Until(() => GameObject.Find("GemExplosion(Clone)") != null, 30));
        GameObject explosion = GameObject.Find("GemExplosion(Clone)");
        // Debris is shown when the explosion is first found and hidden 0.4 seconds later, while
        // the explosion itself lasts at least that long but ends within another 0.3 seconds.
        Assert.True(Child(explosion, "Debris").active);
        level.Run("wait 0.4");
        Assert.False(Child(explosion, "Debris").active);
        Assert.True(explosion.active);
        level.Run("wait 0.3");
        Assert.False(explosion.active);

        // A fork sets off slow motion and speed lines, then both end.
        level.Run("hold D");
        // D stays held until this block ends; slow motion counts as started once timeScale drops
        // under 0.7, within 60 game seconds.
        Assert.True(level.Until(() => Time.timeScale < 0.7f, 60));
        Assert.NotNull(GameObject.Find("SpeedLinesFx(Clone)"));
        level.Run("wait 2");
        // Two seconds later the scale must be back to exactly 1 and the speed lines gone.
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("SpeedLinesFx(Clone)"));
        level.Run("release D");
    }

    static GameObject Child(GameObject parent, string name)
    {
        // Only direct children are searched, and the first name match wins. With no match the
        // result is null, so the caller's .active throws instead of failing an assertion.
        foreach (Transform child in parent.transform)
            if (child.name == name)
                return child.gameObject;
        return null;
    }

    [Fact]
    public void ACoinPackIsGrantedOnlyOnceTheTestsOwnCallMarksItPaid()
    {
        // The private productIDs array is read by reflection from the store instance. The first
        // click must leave money unchanged, and the same click after testMakePaid on packs[0] must
        // add 20000.
        string[] packs = (string[])typeof(StoreGUI).GetField("productIDs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameManager.StoreGUIObj);
        int money = GameManager.GameStatsObj.Money;
        level.Run("click StoreGUI BuyCoins1", "wait 0.5");
        Assert.Equal(money, GameManager.GameStatsObj.Money);

        GoogleIAB.testMakePaid(packs[0], "20,000 coins", "$0.99");
        level.Run("click StoreGUI BuyCoins1", "wait 0.5");
        Assert.Equal(money + 20000, GameManager.GameStatsObj.Money);
        Assert.Contains("label Pack1: 20,000", level.Run("show"));
        Assert.Contains("label Pack1Cost: $0.99", level.Run("show"));
    }

    [Fact]
    public void DataProtectorEncryptsWithTheDeviceKey()
    {
        string secret = DataProtector.Encrypt("money=4567");
        Assert.NotEqual("money=4567", secret);
        Assert.Equal("money=4567", DataProtector.Decrypt(secret));

        // The device identifier is padded with '!' to at least 32 characters and cut to 32. An
        // identifier of 20 characters gets 12 '!' appended. In ASCII these are 32 key bytes, an
        // AES-256 key.
        string key = SystemInfo.deviceUniqueIdentifier.PadRight(32, '!').Substring(0, 32);
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(key);
            // Decrypting the Base64 text with AES in ECB mode and PKCS7 padding must give the
            // plaintext back, which pins the exact output format of DataProtector.Encrypt.
            Assert.Equal("money=4567", Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(secret), PaddingMode.PKCS7)));
        }
    }

    [Fact]
    public void ARestartTakesTheTilesBackPlain()
    {
        level.Run("release D", "click GUIManager Restart", "wait 5");
        TerrainTile tile = GameManager.TerrainManagerObj.CurrTile;
        Transform end = tile.nextTerrainTile;
        Vector3 built = end.localPosition;
        // The tile's end point is shifted by one unit on each axis and given a PLOW reward, so the
        // next restart has something to undo.
        end.localPosition = built + Vector3.one;
        tile.RewardType = PowerUp.Type.PLOW;
        level.Run("click GUIManager Restart");
        Assert.False(tile.gameObject.active);
        Assert.Equal(PowerUp.Type.NONE, tile.RewardType);
        Assert.Equal(built.z, end.localPosition.z);
        // Rounded to 1 decimal place, the truck-to-pivot gap must be 14 right after a restart.
        Assert.Equal(14, GameManager.TruckObj.transform.position.z - GameObject.Find("TrailerPivot").transform.position.z, 1);
    }

    [Fact]
    public void TheTruckLevelsItsPitchBoostsStopAtAWallAndARespawnKeepsTheDistance()
    {
        level.Run("release D", "click GUIManager Restart", "wait 2");
        Transform body = GameObject.Find("TruckBody").transform;
        // Pitching the body 10 degrees down and waiting 0.1 seconds must bring it part of the way
        // back, to between 5 and 9.9. localEulerAngles runs from 0 to 360, so overshooting past
        // level would read near 360 and fail.
        body.localRotation = Quaternion.Euler(10, 0, 0);
        level.Run("wait 0.1");
        Assert.InRange(body.localEulerAngles.x, 5, 9.9f);

        level.Run("hold A", "hold D", "wait 0.5");
        Assert.Equal("AUDIO_EngineBoost1", SoundManager.SourceSFX.clip.name);
        // Holding A and D gives the boost clip; setting CollidingOnLeft must switch to the idle
        // clip within 0.1 seconds. The flag and keys are cleared before the respawn check.
        GameManager.TruckObj.CollidingOnLeft = true;
        level.Run("wait 0.1");
        Assert.Equal("AUDIO_EngineIdle", SoundManager.SourceSFX.clip.name);
        GameManager.TruckObj.CollidingOnLeft = false;
        level.Run("release A", "release D", "wait 1");

        Transform truck = GameManager.TruckObj.transform;
        // WorldDistance minus the truck's z must survive ResetFromSpawnPoint to 3 decimals, so
        // both must shift by the same amount.
        float offset = GameManager.GameStatsObj.WorldDistance - truck.position.z;
        GameManager.TruckObj.ResetFromSpawnPoint();
        Assert.Equal(offset, GameManager.GameStatsObj.WorldDistance - truck.position.z, 3);
    }

    [Fact]
    public void TheMilestoneMarkerIsPlacedOnceTheRoadReachesLastRunsDistance()
    {
        PlayerPrefs.SetInt("realPrevRunDistance", 400);
        level.Run("release D", "click GUIManager Restart", "hold D");
        Transform marker = GameManager.TerrainManagerObj.milestoneMarker.transform;
        // The exact float comparison passes only if the marker's z is set to exactly 400, the
        // distance stored in prefs. The truck must be past z 200 at that moment.
        Assert.True(level.Until(() => marker.position.z == 400, 30));
        Assert.True(GameManager.TruckObj.transform.position.z > 200);
        level.Run("release D");
    }

    [Fact]
    public void ADeathInTheTutorialGoesBackToItsPartAndIsNotSubmitted()
    {
        level.Run("release D", "click GUIManager Restart", "wait 0.5");
        // The state is forced to the tutorial's second part and the tool kit count to 1 before the
        // death. After the click on SelectSingleUse3, the frame state must return to that part.
        GameManager.Instance.currState = GameManager.GameState.TUTORIAL_PART_2;
        SingleUse toolKit = SingleUseManager.SingleUseItems[SingleUse.Type.TOOL_KIT];
        toolKit.Count = 1;
        GameManager.RequestToDie(GameManager.CauseOfDeath.COLLISION);
        level.Run("wait 0.1", "click SelectSingleUse3 OnClick", "wait 0.1");
        Assert.Equal(GameManager.GameState.TUTORIAL_PART_2, GameManager.CurrFrameState);

        // Left unused, the tool kit offer runs out and the run ends unsubmitted.
        level.Run("click GUIManager Restart", "wait 0.1");
        GameManager.Instance.currState = GameManager.GameState.TUTORIAL_PART_2;
        // The counter is zeroed, so a nonzero value afterwards would come from this death alone.
        // The death may take up to 10 game seconds to reach DIED, and the kit count is set back to
        // 0 for later facts.
        PlayerPrefs.SetInt("statsToSubmit", 0);
        toolKit.Count = 1;
        GameManager.RequestToDie(GameManager.CauseOfDeath.COLLISION);
        Assert.True(level.Until(() => GameManager.CurrFrameState == GameManager.GameState.DIED, 10));
        Assert.Equal(0, PlayerPrefs.GetInt("statsToSubmit"));
        toolKit.Count = 0;
    }

    [Fact]
    public void ACarriedToolKitUsedInARunKeepsTheItemPickedUpInIt()
    {
        // The stored pick-up is set before the restart so the run starts carrying the tool kit.
        // The finally block clears it even when an assertion fails, since the fixture is shared.
        PlayerPrefs.SetInt("SingleUsePickedUp", (int)SingleUse.Type.TOOL_KIT);
        try
        {
            level.Run("release D", "click GUIManager Restart", "wait 0.5");
            SingleUseManager.PickUpSingleUse(SingleUse.Type.MONEY);
            GameManager.RequestToDie(GameManager.CauseOfDeath.COLLISION);
            // After picking up MONEY, a death must leave the game running, and the manager and
            // prefs must both hold MONEY.
            Assert.Equal(GameManager.GameState.GAME, GameManager.Instance.currState);
            Assert.Equal(SingleUse.Type.MONEY, SingleUseManager.SingleUsePickedUp);
            Assert.Equal((int)SingleUse.Type.MONEY, PlayerPrefs.GetInt("SingleUsePickedUp"));
        }
        finally
        {
            PlayerPrefs.SetInt("SingleUsePickedUp", 0);
        }
    }

    [Fact]
    public void APowerUpPickedUpOverAnotherEndsIt()
    {
        level.Run("release D", "click GUIManager Restart", "wait 0.5");
        PowerUpManager powerUps = GameManager.PowerUpManagerObj;
        powerUps.PickUpPowerUp(PowerUp.Type.GUTS);
        powerUps.PickUpPowerUp(PowerUp.Type.PLOW);
        // Picking up PLOW while GUTS is active must end GUTS; the restart afterwards clears PLOW
        // for later facts.
        Assert.False(powerUps.PowerUps[PowerUp.Type.GUTS].IsActive);
        Assert.True(powerUps.PowerUps[PowerUp.Type.PLOW].IsActive);
        level.Run("click GUIManager Restart");
    }

    [Fact]
    public void AnAnimationPlaysOnlyAfterPlayAndItsDelay()
    {
        var animation = new GameObject("Animated").AddComponent<Animation>();
        var manager = animation.gameObject.AddComponent<AnimationManager>();
        manager.animationObj = animation;
        // The Animation's private field "playing" is read by reflection. It must stay null until
        // Play's 0.5-second delay has passed: still null after 0.2 seconds, set after 0.7.
        FieldInfo playing = typeof(Animation).GetField("playing", BindingFlags.NonPublic | BindingFlags.Instance);
        level.Run("wait 0.1");
        Assert.Null(playing.GetValue(animation));
        manager.Play(0.5f);
        level.Run("wait 0.2");
        Assert.Null(playing.GetValue(animation));
        level.Run("wait 0.5");
        Assert.NotNull(playing.GetValue(animation));
        UnityEngine.Object.Destroy(animation.gameObject);
    }

    [Fact]
    public void PowerUpRanksLengthenTheDurationAndStopAtFive()
    {
        PowerUp guts = GameManager.PowerUpManagerObj.PowerUps[PowerUp.Type.GUTS];
        try
        {
            // Ranks 1, 3 and 5 give durations of 5, 7.5 and 10, which is 1.25 seconds per rank
            // above 1. No rank can be added at 5, and the manager's total rank is then 5.
            guts.SetRank(1);
            Assert.Equal(5, guts.Duration);
            guts.SetRank(3);
            Assert.Equal(7.5f, guts.Duration);
            Assert.True(guts.CanAddRank());
            guts.AddRank();
            guts.AddRank();
            Assert.Equal(10, guts.Duration);
            Assert.False(guts.CanAddRank());
            Assert.Equal(5, GameManager.PowerUpManagerObj.TotalRanks);
        }
        finally
        {
            // Rank 0 and removal from AvailableTypes undo the setup for the shared fixture.
            guts.SetRank(0);
            GameManager.PowerUpManagerObj.AvailableTypes.Remove(PowerUp.Type.GUTS);
        }
    }

    [Fact]
    public void APinataPaysOneCoinPerDelayAndBreakingAnotherAddsToTheQueue()
    {
        level.Run("release D", "click GUIManager LoadMainMenu", "wait 0.1");
        GameStats stats = GameManager.GameStatsObj;
        int before = stats.MoneyThisRun;
        // Breaking a pinata worth 3 pays nothing in the first 0.05 seconds and one coin by 0.1. A
        // second pinata worth 2 joins the queue, so all 3 + 2 = 5 coins are paid within the next
        // second.
        stats.BreakPinata(3);
        level.Run("wait 0.05");
        Assert.Equal(before, stats.MoneyThisRun);
        level.Run("wait 0.05");
        Assert.Equal(before + 1, stats.MoneyThisRun);
        stats.BreakPinata(2);
        level.Run("wait 1");
        Assert.Equal(before + 5, stats.MoneyThisRun);
    }

    [Fact]
    public void AnEggTimerCountsDownFinishesOnceAndCapsAddedTime()
    {
        var timer = new EggTimer();
        // With 2 as the second argument, adding 5 leaves TimeLeft at 2 and sets JustMaxedOut.
        timer.Set(1, 2);
        timer.AddTime(5);
        Assert.Equal(2, timer.TimeLeft);
        Assert.True(timer.JustMaxedOut);
        // JustFinished must stay false while ticking, be true only right after the final Update,
        // and clear on the next one. The 1000-frame bound turns a timer that never ends into a
        // failure instead of a hang.
        for (int frames = 0; timer.Ticking; frames++)
        {
            Assert.False(timer.JustFinished);
            timer.Update();
            Assert.True(frames < 1000);
        }
        Assert.True(timer.JustFinished);
        timer.Update();
        Assert.False(timer.JustFinished);
        Assert.Equal(0, timer.TimeLeft);
    }

    [Fact]
    public void TrackingRatesStayZeroWithoutDistanceOrTime()
    {
        TrackingContainer.ClearValues();
        TrackingContainer.Instance.Coins = 30;
        // With Distance and RunTime zero, both rates must be 0 rather than a division result. With
        // them set, 30 coins over 200 meters gives 0.15 and 30 coins over 12 seconds gives 2.5.
        // ClearValues at the end resets the shared instance.
        Assert.Equal(0, TrackingContainer.Instance.CoinsPerMeter);
        Assert.Equal(0, TrackingContainer.Instance.CoinsPerSecond);
        TrackingContainer.Instance.Distance = 200;
        TrackingContainer.Instance.RunTime = 12;
        TrackingContainer.Instance.Coins = 30;
        Assert.Equal(0.15f, TrackingContainer.Instance.CoinsPerMeter);
        Assert.Equal(2.5f, TrackingContainer.Instance.CoinsPerSecond);
        TrackingContainer.ClearValues();
    }
}
