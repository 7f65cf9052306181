// The game's jobs that start from the main menu: start-up, settings, store, links and saved data.
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Seeds a high score, money and a Gold Rush rank of 2. It checks that the first show still
    /// holds the splash text while the state is already MAIN_MENU, then checks the menu labels once
    /// the splash is gone.
    /// </summary>
    [Fact]
    public void StartupLoadsTheMainLevelAndTheMenuShowsSavedStats()
    {
        using (var s = new Session(Session.NewPrefs("submitDistance", 321, "money", 4567, "GoldRush", 1, "GoldRush_rank", 2)))
        {
            string first = s.Show();
            Assert.Equal("MAIN_MENU", Session.Field(first, "state"));
            Assert.Equal("Splash screen 2", Session.Label(first, "Splash2Text"));
            // Three seconds of game time clear the splash, so the next show has no Splash2Text
            // label and Label returns null.
            s.Do("wait 3");
            string menu = s.Show();
            Assert.Null(Session.Label(menu, "Splash2Text"));
            // Distances get an m suffix and money gets a thousands separator: 4567 becomes
            // "4,567".
            Assert.Equal("321m", Session.Label(menu, "HighScore"));
            Assert.Equal("4,567", Session.Label(menu, "MenuMoney"));
            // A cost label shows the price of the next rank. Gold Rush at rank 2 shows rank 3's
            // 10,000, while Guts, never bought, shows rank 1's 500.
            Assert.Equal("10,000", Session.Label(menu, "GoldRushCost"));
            Assert.Equal("500", Session.Label(menu, "GutsCost"));
            Assert.Equal("0x", Session.Label(menu, "ToolKitCount"));
        }
    }

    /// <summary>
    /// Each toggle is clicked once to turn it off, and the muted state must survive a restart on
    /// the same prefs file.
    /// </summary>
    [Fact]
    public void SoundTogglesChangeVolumesAndPersist()
    {
        string prefs;
        using (var s = new Session())
        {
            Assert.Contains("sound music AUDIO_BGM_Menu 0.25 sfx - 1 voice 1", s.Show());
            s.Do("click MusicButton OnClick", "click SFXButton OnClick", "click VoiceButton OnClick");
            Assert.Contains("sound music AUDIO_BGM_Menu 0 sfx - 0 voice 0", s.Show());
            // Prefs are written on quit, so Quit comes before SavedPrefs; a saved BGM of 1 marks
            // the music as off.
            s.Quit();
            prefs = s.Prefs;
            Assert.Equal("1", s.SavedPrefs()["BGM"]);
        }
        using (var s = new Session(prefs))
        {
            Assert.Contains("sound music AUDIO_BGM_Menu 0 sfx - 0 voice 0", s.Show());
            // Turning music back on gives a menu volume of 0.5 here, not the 0.25 of the first
            // session, while sfx and voice stay at 0.
            s.Do("click MusicButton OnClick");
            Assert.Contains("sound music AUDIO_BGM_Menu 0.5 sfx - 0 voice 0", s.Show());
            s.Quit();
            Assert.Equal("0", s.SavedPrefs()["BGM"]);
            Assert.Equal("1", s.SavedPrefs()["SFX"]);
        }
    }

    [Fact]
    public void StoreSellsCharactersRanksAndItemsAndRefusesWhatCannotBeBought()
    {
        // Starts with enough money for every purchase until the ranks run out, and with 99
        // double-coin items already held.
        using (var s = new Session(Session.NewPrefs("money", 200000, "DoubleCoins", 1, "DoubleCoins_rank", 99)))
        {
            s.Do("click StoreGUI BuyCharacter2", "click StoreGUI SelectCharacter2");
            string shown = s.Show();
            Assert.Equal("UNLOCKED", Session.Label(shown, "HughCost"));
            // Character 2 costs 100,000, so 200,000 minus that leaves 100000, which the money
            // field shows unformatted.
            Assert.Equal("100000", Session.Field(shown, "money"));
            Assert.Equal("GREEDY", Session.Field(shown, "attachment"));

            // Ranks follow the cost table up to MASTER; a sixth rank is refused.
            string[] next = { "2,500", "10,000", "25,000", "50,000", "MASTER" };
            foreach (string cost in next)
            {
                s.Do("click StoreGUI BuyPowerUpPlow");
                Assert.Equal(cost, Session.Label(s.Show(), "PlowCost"));
            }
            s.Do("click StoreGUI BuyPowerUpPlow");
            shown = s.Show();
            Assert.Equal("Master", Session.Label(shown, "ErrorTitle"));
            // The five rank purchases cost 500 + 2,500 + 10,000 + 25,000 + 50,000 = 88,000,
            // leaving 12,000; the refused sixth takes nothing.
            Assert.Equal("12000", Session.Field(shown, "money"));

            // 99 of an item is the most; then too little money for the next purchase.
            s.Do("click StoreGUI BuySingleUse2");
            Assert.Equal("Geez!", Session.Label(s.Show(), "ErrorTitle"));
            // ErrorOK closes the open dialog before the next click. The two Head Start purchases
            // take 2,000 in all, which is why 10,000 is left later.
            s.Do("click ErrorOK OnClick", "click StoreGUI BuySingleUse1", "click StoreGUI BuySingleUse1");
            shown = s.Show();
            Assert.Equal("2x", Session.Label(shown, "HeadStartCount"));
            s.Do("click ErrorOK OnClick", "click StoreGUI BuyCharacter1");
            shown = s.Show();
            // Character 1 also costs 100,000, more than the 10,000 left, so it is refused and the
            // message names the price.
            Assert.Equal("Not enough cash!", Session.Label(shown, "ErrorTitle"));
            Assert.Equal("You need 100,000 coins for that item.", Session.Label(shown, "ErrorMessage"));

            // A coin pack goes through the billing stand-in, which answers unpaid.
            s.Do("click StoreGUI BuyCoins1", "wait 1");
            Assert.Equal("10000", Session.Field(s.Show(), "money"));
            s.Quit();
            var saved = s.SavedPrefs();
            // The selection, the unlock, the ranks and the balance are all read back from the
            // prefs file written on quit.
            Assert.Equal("2", saved["SelectedCharacter"]);
            Assert.Equal("1", saved["Hugh"]);
            Assert.Equal("5", saved["Plow_rank"]);
            Assert.Equal("2", saved["HeadStart_rank"]);
            Assert.Equal("10000", saved["money"]);
        }
    }

    [Fact]
    public void LinksOpenTheirPages()
    {
        using (var s = new Session())
        {
            s.Do("click WebpageManager Tos", "click WebpageManager Privacy", "click WebpageManager AdChoices");
            // Quit returns everything printed after the last show, and each opened page is
            // reported there.
            string printed = s.Quit();
            Assert.Contains("OpenURL: http://www.syvaza.com/terms", printed);
            Assert.Contains("OpenURL: http://www.syvaza.com/privacy", printed);
            Assert.Contains("OpenURL: http://www.syvaza.com/adchoices", printed);
        }
    }

    [Fact]
    public void PurchasesSettingsAndNicknameSurviveARestart()
    {
        string prefs;
        using (var s = new Session(Session.NewPrefs("money", 101000, "completedTutorial", 1)))
        {
            // Buys a Guts rank, one double-coin item and character 3, selects that character and
            // mutes music, then holds A so the run ends in a crash.
            s.Do("click StoreGUI BuyPowerUpGuts", "click StoreGUI BuySingleUse2", "click StoreGUI BuyCharacter3",
                "click StoreGUI SelectCharacter3", "click MusicButton OnClick", "click GUIManager StartGame", "hold A");
            s.Until("state DIED");
            // Waits for the end screen's total before typing the nickname.
            s.Until("^label EndTotal");
            s.Do("type NicknameField Trucker Joe", "click EndScreen SaveNickname");
            s.Quit();
            prefs = s.Prefs;
        }
        using (var s = new Session(prefs))
        {
            string shown = s.Show();
            Assert.Equal("UNLOCKED", Session.Label(shown, "LisaCost"));
            Assert.Equal("2,500", Session.Label(shown, "GutsCost"));
            Assert.Equal("1x", Session.Label(shown, "DoubleCoinsCount"));
            // Money after the run depends on what the run collected, so only the label's
            // formatting of the field is checked.
            Assert.Equal(int.Parse(Session.Field(shown, "money")).ToString("N0"), Session.Label(shown, "MenuMoney"));
            Assert.Equal("LUCKY", Session.Field(shown, "attachment"));
            // The music pref persisted as off, so the menu music volume starts at 0.
            Assert.Contains("sound music AUDIO_BGM_Menu 0 ", shown);
            s.Quit();
            Assert.Equal("Trucker Joe", s.SavedPrefs()["Nickname"]);
            Assert.Equal("3", s.SavedPrefs()["SelectedCharacter"]);
        }
    }
}
