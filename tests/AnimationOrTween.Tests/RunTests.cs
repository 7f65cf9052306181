// The game's jobs that happen in a run: tutorial, driving, road, pickups, obstacles, pause, end screen and sound.
using System.IO;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Puts completedTutorial = 1 first so the run skips the tutorial, and appends the extra pairs
    /// after it. For example, Played("money", 1000) yields completedTutorial 1, money 1000.
    /// </summary>
    static string Played(params object[] more)
    {
        var prefs = new object[more.Length + 2];
        prefs[0] = "completedTutorial";
        prefs[1] = 1;
        more.CopyTo(prefs, 2);
        return Session.NewPrefs(prefs);
    }

    /// <summary>
    /// An empty prefs file means the tutorial is not done, so starting a game walks through its
    /// four parts, each after its own input.
    /// </summary>
    [Fact]
    public void FirstRunIsTheTutorialAndTheNextOffersTheSelector()
    {
        string prefs;
        using (var s = new Session())
        {
            s.Do("click GUIManager StartGame", "hold A", "wait 0.1");
            Assert.Equal("TUTORIAL_PART_1", Session.Field(s.Show(), "state"));
            // Pausing and resuming must not take the game out of the tutorial.
            s.Do("click GUIManager Pause", "click GUIManager Resume", "wait 0.1");
            Assert.StartsWith("TUTORIAL_PART_", Session.Field(s.Show(), "state"));
            s.Until("^state TUTORIAL_PART_2 ", 30);
            // Part 2 is followed by switching from A to D, and part 3 by holding A again.
            s.Do("release A", "hold D");
            s.Until("^state TUTORIAL_PART_3 ", 30);
            s.Do("hold A");
            s.Until("^state TUTORIAL_PART_4 ", 30);
            string game = s.Until("^state GAME ", 30);
            // When the run enters GAME after the tutorial, it has covered under 100 m.
            Assert.True(Session.Number(game, "distance") < 100);
            s.Quit();
            prefs = s.Prefs;
            Assert.Equal("1", s.SavedPrefs()["completedTutorial"]);
        }
        // Appends one int entry in the prefs file's tab-separated type, key, value form. This
        // gives one HeadStart item, so the second run opens the item selector with it counted.
        File.AppendAllText(prefs, "i\tHeadStart_rank\t1\n");
        using (var s = new Session(prefs))
        {
            s.Do("click GUIManager StartGame", "wait 0.1");
            string shown = s.Show();
            Assert.Equal("GAME", Session.Field(shown, "state"));
            Assert.Equal("1x", Session.Label(shown, "SelectCount1"));
            Assert.Equal("Use an item?", Session.Label(shown, "SelectorTitle"));
        }
    }

    [Fact]
    public void TheTruckSpeedsUpSteersBoostsAndStaysOnTheTile()
    {
        using (var s = new Session(Played()))
        {
            // Speed builds from the start: after 1 s it is between 5 and 15, and after 5 s, with A
            // held for the last 2, between 20 and 25.
            s.Do("click GUIManager StartGame", "wait 1");
            string shown = s.Show();
            Assert.InRange(Session.Number(shown, "speed"), 5, 15);
            s.Do("wait 2", "hold A", "wait 2");
            shown = s.Show();
            Assert.InRange(Session.Number(shown, "speed"), 20, 25);
            // Two seconds of steering reach exactly -3 on the left and 3 on the right, the
            // sideways limits of the truck on the tile.
            Assert.Equal(-3, Session.Truck(shown)[0]);
            s.Do("release A", "hold RightArrow", "wait 2");
            Assert.Equal(3, Session.Truck(s.Show())[0]);
            s.Do("hold LeftArrow", "wait 1");
            // Holding both arrows together boosts the speed past 33.
            Assert.True(Session.Number(s.Show(), "speed") > 33);
            s.Do("release LeftArrow", "release RightArrow", "click HUDManager TurnLeft", "wait 1");
            shown = s.Show();
            Assert.True(Session.Truck(shown)[0] < 0);
            // The HUD Distance label is the distance field with an m suffix.
            Assert.Equal(Session.Field(shown, "distance") + "m", Session.Label(shown, "Distance"));
        }
    }

    [Fact]
    public void TheRoadGoesOnThroughForksIntoHarderTilesWithNotifications()
    {
        // A previous run of 300 sets the milestone that the notice shows.
        using (var s = new Session(Played("realPrevRunDistance", 300)))
        {
            s.Do("click GUIManager StartGame", "hold D");
            // Steps game time 1 s at a time, up to 60 s with D held, until a fork tile is shown.
            string fork = s.Until("tile Set\\dFork", 60, 1);
            // Tile names put the set digit at index 3, as in Set0Fork. After a fork the road must
            // continue from the other set, and the fork's click is printed in that output.
            string otherSet = Session.Field(fork, "tile")[3] == '0' ? "Set1" : "Set0";
            Assert.Contains("OnClick received by Fork", s.Until("tile " + otherSet, 10, 1));
            s.Until("tile Set\\dHard", 60, 1);
            string shown = s.Until("tile Set\\dFork", 60, 1);
            Assert.Equal("GAME", Session.Field(shown, "state"));
            // By the second fork the truck's z is past 1000 and the run is still going.
            Assert.True(Session.Truck(shown)[2] > 1000);
            Assert.Equal("300m", Session.Label(fork, "MilestoneNotice"));
            Assert.Matches("^[1-9][0-9]*00m$", Session.Label(shown, "DistanceNotice"));
            // DistanceNotice is a whole hundred with an m and is never ahead of the distance
            // covered.
            Assert.True(int.Parse(Session.Label(shown, "DistanceNotice").TrimEnd('m')) <= Session.Number(shown, "distance"));
        }
    }

    [Fact]
    public void CoinsAndGemsAreCountedWithTheMultiplier()
    {
        // A SingleUsePickedUp of 2 makes the run start with a MONEY item active at count 0, which
        // doubles what is collected.
        using (var s = new Session(Played("SingleUsePickedUp", 2)))
        {
            s.Do("click GUIManager StartGame");
            Assert.Contains(" MONEY 0 active", s.Show());
            // Steps of 0.1 s catch the EasyB tile as it appears, before its trail is collected.
            string shown = s.Until("tile Set\\dEasyB", 30, 0.1f);
            int before = int.Parse(Session.Field(shown, "run"));
            // An EasyB tile's one trail has four coins and a gem worth five pinata coins, all doubled.
            s.Do("wait 2");
            shown = s.Show();
            int after = int.Parse(Session.Field(shown, "run"));
            // Four coins plus a gem worth five make 9, doubled to 18.
            Assert.Equal(18, after - before);
            Assert.Equal(after.ToString("N0"), Session.Label(shown, "Money"));
        }
    }

    [Fact]
    public void ABoughtPowerUpIsPickedUpAndEndsInRewardTiles()
    {
        using (var s = new Session(Played("money", 1000)))
        {
            // Gold Rush goes from rank 0 to 1 for 500 of the 1000, so its label now shows rank 2's
            // 2,500.
            s.Do("click StoreGUI BuyPowerUpGoldrush");
            string shown = s.Show();
            Assert.Equal("2,500", Session.Label(shown, "GoldRushCost"));
            s.Do("click GUIManager StartGame");
            shown = s.Until("^powerup GOLDRUSH", 30);
            // Picking up the power-up shows a meter of 5.0. A GoldRushMode tile then follows
            // within 5 s at speed 35, and by the reward tiles the power-up is back to NONE.
            Assert.Equal("5.0", Session.Field(shown, "meter"));
            shown = s.Until("tile Set\\dGoldRushMode", 5);
            Assert.Equal(35, Session.Number(shown, "speed"));
            shown = s.Until("reward GOLDRUSH", 30);
            Assert.Equal("NONE", Session.Field(shown, "powerup"));
            s.Quit();
            Assert.Equal("1", s.SavedPrefs()["GoldRush_rank"]);
        }
    }

    [Fact]
    public void SingleUseItemsAreBoughtOfferedPickedUpAndCarriedOver()
    {
        string prefs;
        using (var s = new Session(Played("money", 1600, "GoldRush", 1, "GoldRush_rank", 1, "SingleUseChance", 100)))
        {
            // The bought HeadStart item is chosen in the selector at the start. It shows as LEAD
            // active, runs at speed 40 and leaves none in stock.
            s.Do("click StoreGUI BuySingleUse1", "click GUIManager StartGame", "click SelectSingleUse1 OnClick", "wait 3");
            string shown = s.Show();
            Assert.Contains(" LEAD 0 active", shown);
            Assert.Equal(40, Session.Number(shown, "speed"));
            Assert.Equal("0x", Session.Label(shown, "HeadStartCount"));
            // Collecting a MONEY pickup is stored as SingleUsePickedUp 2 on quit.
            s.Until("pickedup MONEY", 60);
            s.Quit();
            prefs = s.Prefs;
            Assert.Equal("2", s.SavedPrefs()["SingleUsePickedUp"]);
        }
        using (var s = new Session(prefs))
        {
            // At the next start the stored pickup becomes an active MONEY item, and the picked-up
            // slot is back to NONE.
            s.Do("click GUIManager StartGame");
            string shown = s.Show();
            Assert.Contains(" MONEY 0 active", shown);
            Assert.Contains("pickedup NONE", shown);
        }
    }

    [Fact]
    public void CrashesUseTheToolKitThenKillAndLeftLanesAreDeadly()
    {
        using (var s = new Session(Played("ToolKit", 1, "ToolKit_rank", 1)))
        {
            // Left unused, the tool kit offer runs out and the crash kills.
            s.Do("click GUIManager StartGame");
            // With one kit held, a crash stops in DEATH_PENDING_TOOL_KIT and offers the kit. Left
            // alone, the state becomes DIED within 5 s with the kit still at 1.
            Assert.Equal("1x", Session.Label(s.Until("^state DEATH_PENDING_TOOL_KIT "), "SelectCount3"));
            string shown = s.Until("^state DIED ", 5);
            Assert.Equal("COLLISION", Session.Field(shown, "died"));
            Assert.Contains(" TOOL_KIT 1 ", shown);
            s.Until("^label EndTotal");
            // The end screen's restart starts a new run that crashes the same way. Choosing the
            // kit this time returns to GAME and uses it up, so the next crash kills.
            s.Do("click RestartButton OnClick");
            s.Until("^state DEATH_PENDING_TOOL_KIT ");
            s.Do("click SelectSingleUse3 OnClick", "wait 1");
            shown = s.Show();
            Assert.Equal("GAME", Session.Field(shown, "state"));
            Assert.Contains(" TOOL_KIT 0 ", shown);
            Assert.Equal("COLLISION", Session.Field(s.Until("^state DIED "), "died"));
        }
        // Each pair names a tile and the death cause expected from steering left on it.
        foreach (var hazard in new[] { new[] { "HardB", "DEATH_TRIGGER" }, new[] { "HardA", "FALLING" } })
            using (var s = new Session(Played()))
            {
                s.Do("click GUIManager StartGame", "hold D");
                s.Until("tile Set\\d" + hazard[0], 90, 0.2f);
                // Switching from D to A steers left into the hazard.
                s.Do("release D", "hold A");
                Assert.Equal(hazard[1], Session.Field(s.Until("^state DIED ", 5, 0.2f), "died"));
            }
    }

    [Fact]
    public void PauseResumeRestartAndBackToTheMenu()
    {
        using (var s = new Session(Played()))
        {
            s.Do("click GUIManager StartGame", "wait 3", "click GUIManager Pause", "wait 0.1");
            string paused = s.Show();
            s.Do("wait 2");
            string still = s.Show();
            Assert.Equal("GAME_PAUSE", Session.Field(still, "state"));
            // While paused for 2 s the truck's z does not change; 1 s after resuming it gains more
            // than 15.
            Assert.Equal(Session.Truck(paused)[2], Session.Truck(still)[2]);
            s.Do("click GUIManager Resume", "wait 1");
            string moving = s.Show();
            Assert.Equal("GAME", Session.Field(moving, "state"));
            Assert.True(Session.Truck(moving)[2] > Session.Truck(still)[2] + 15);
            s.Do("click GUIManager Restart", "wait 0.1");
            string restarted = s.Show();
            Assert.Equal("GAME", Session.Field(restarted, "state"));
            // Restart puts z back under 11, and the main menu sets it to 10.
            Assert.True(Session.Truck(restarted)[2] < 11);
            s.Do("click GUIManager LoadMainMenu", "wait 0.1");
            string menu = s.Show();
            Assert.Equal("MAIN_MENU", Session.Field(menu, "state"));
            Assert.Equal(10, Session.Truck(menu)[2]);
        }
    }

    [Fact]
    public void TheEndScreenBanksTheCoinsAndComparesWithTheBest()
    {
        using (var s = new Session(Played("money", 600, "submitDistance", 50)))
        {
            s.Do("click GUIManager StartGame", "hold A");
            s.Until("^state DIED ");
            string end = s.Until("^label EndTotal");
            int run = int.Parse(Session.Field(end, "run"));
            // EndTotal is the 600 held before plus this run's coins, so a run of 37 would show
            // 637.
            Assert.Equal((600 + run).ToString("N0"), Session.Label(end, "EndTotal"));
            Assert.Equal(run.ToString("N0"), Session.Label(end, "EndMoney"));
            Assert.Equal(Session.Field(end, "distance") + "m", Session.Label(end, "EndDistance"));
            Assert.Equal(Session.Field(end, "distance"), Session.Label(end, "EndThisRun"));
            // With no server, the best and the rival both come from the saved 50, under the name
            // Last Run.
            Assert.Equal("50", Session.Label(end, "EndBest"));
            Assert.Equal("50", Session.Label(end, "EndRival"));
            Assert.Equal("Last Run", Session.Label(end, "EndRivalName"));
            Assert.Null(Session.Label(end, "Solicit"));
            // Saving a nickname makes the Solicit label appear.
            s.Do("type NicknameField Rosie", "click EndScreen SaveNickname", "wait 0.1");
            Assert.Equal("Power-ups are in the store!", Session.Label(s.Show(), "Solicit"));
            s.Do("click RestartButton OnClick", "wait 0.1");
            string again = s.Show();
            Assert.Equal("GAME", Session.Field(again, "state"));
            Assert.Null(Session.Label(again, "EndTotal"));
            s.Quit();
            Assert.Equal("Rosie", s.SavedPrefs()["Nickname"]);
            // The balance is saved unformatted: 600 plus the run's coins.
            Assert.Equal((600 + run).ToString(), s.SavedPrefs()["money"]);
        }
    }

    [Fact]
    public void MusicAndEffectsFollowTheGameAndAForkSlowsTimeDown()
    {
        using (var s = new Session(Played()))
        {
            // Menu music plays at 0.25 with no engine sound. Starting raises it to 0.5 with the
            // idle engine, A and D together bring a boost sound, and pausing drops the music back
            // to 0.25.
            Assert.Contains("sound music AUDIO_BGM_Menu 0.25 sfx - ", s.Show());
            s.Do("click GUIManager StartGame");
            Assert.Contains("sound music AUDIO_BGM_Menu 0.5 sfx AUDIO_EngineIdle ", s.Show());
            s.Do("hold A", "hold D", "wait 0.5");
            Assert.Contains("sfx AUDIO_EngineBoost1 ", s.Show());
            s.Do("release A", "click GUIManager Pause");
            Assert.Contains("sound music AUDIO_BGM_Menu 0.25 ", s.Show());
            s.Do("click GUIManager Resume");
            s.Until("OnClick received by Fork", 60, 0.1f);
            s.Do("wait 0.2");
            // Just after a fork is clicked the time scale is below 0.7, and 2 s later it is back
            // to 1.
            Assert.True(Session.Number(s.Show(), "timescale") < 0.7f);
            s.Do("wait 2");
            Assert.Equal(1, Session.Number(s.Show(), "timescale"));
        }
    }
}
