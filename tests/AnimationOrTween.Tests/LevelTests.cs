// The host's levels built once inside this process, for what shows only inside it: the camera and effects (G18), a coin pack
// paid by the test's own call, the device-key cipher, and rules of the game that need the level.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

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
        var output = new StringWriter();
        foreach (string command in commands)
            Program.Execute(command, output);
        return output.ToString();
    }

    /// <summary>Runs game time in steps until done holds; false after limit seconds.</summary>
    public bool Until(Func<bool> done, float limit)
    {
        for (float t = 0; t < limit; t += 0.1f)
        {
            Run("wait 0.1");
            if (done())
                return true;
        }
        return false;
    }
}

public class LevelTests : IClassFixture<Level>
{
    readonly Level level;

    public LevelTests(Level level)
    {
        this.level = level;
    }

    [Fact]
    public void G18_ChaseCameraTrailerViewportAndEffectsFollowTheRun()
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
        Assert.True(look.x * forward.x + look.y * forward.y + look.z * forward.z > 0.95f);
        Assert.InRange(camera.position.y - truck.position.y, 3.5f, 4.5f);
        float gap = truck.position.z - GameObject.Find("TrailerPivot").transform.position.z;
        Assert.InRange(gap, 11, 14);
        Assert.True(GameObject.Find("Trailer").transform.forward.z > 0.9f);
        Camera ui = GameObject.Find("UICamera").GetComponent<Camera>();
        Assert.True(ui.rect != new Rect(0, 0, 1, 1));
        Assert.Equal(ui.rect.height, ui.orthographicSize, 3);

        // A gem spins; taking it sets off an explosion whose debris goes first.
        Assert.True(level.Until(() => GameObject.Find("Gem(Clone)") != null, 30));
        Transform gem = GameObject.Find("Gem(Clone)").transform;
        float spin = gem.eulerAngles.y;
        level.Run("wait 0.1");
        Assert.NotEqual(spin, gem.eulerAngles.y);
        Assert.True(level.Until(() => GameObject.Find("GemExplosion(Clone)") != null, 30));
        GameObject explosion = GameObject.Find("GemExplosion(Clone)");
        Assert.True(Child(explosion, "Debris").active);
        level.Run("wait 0.4");
        Assert.False(Child(explosion, "Debris").active);
        Assert.True(explosion.active);
        level.Run("wait 0.3");
        Assert.False(explosion.active);

        // A fork sets off slow motion and speed lines, then both end.
        level.Run("hold D");
        Assert.True(level.Until(() => Time.timeScale < 0.7f, 60));
        Assert.NotNull(GameObject.Find("SpeedLinesFx(Clone)"));
        level.Run("wait 2");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("SpeedLinesFx(Clone)"));
        level.Run("release D");
    }

    static GameObject Child(GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
            if (child.name == name)
                return child.gameObject;
        return null;
    }

    [Fact]
    public void ACoinPackIsGrantedOnlyOnceTheTestsOwnCallMarksItPaid()
    {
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
    public void G17_DataProtectorEncryptsWithTheDeviceKey()
    {
        string secret = DataProtector.Encrypt("money=4567");
        Assert.NotEqual("money=4567", secret);
        Assert.Equal("money=4567", DataProtector.Decrypt(secret));

        string key = SystemInfo.deviceUniqueIdentifier.PadRight(32, '!').Substring(0, 32);
        using (Aes aes = Aes.Create())
        {
            aes.Key = Encoding.UTF8.GetBytes(key);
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
        end.localPosition = built + Vector3.one;
        tile.RewardType = PowerUp.Type.PLOW;
        level.Run("click GUIManager Restart");
        Assert.False(tile.gameObject.active);
        Assert.Equal(PowerUp.Type.NONE, tile.RewardType);
        Assert.Equal(built.z, end.localPosition.z);
    }

    [Fact]
    public void PowerUpRanksLengthenTheDurationAndStopAtFive()
    {
        PowerUp guts = GameManager.PowerUpManagerObj.PowerUps[PowerUp.Type.GUTS];
        try
        {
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
        timer.Set(1, 2);
        timer.AddTime(5);
        Assert.Equal(2, timer.TimeLeft);
        Assert.True(timer.JustMaxedOut);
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
