// The levels the host registers with the player: the startup level and the main level, built in code from the
// game's own components with blank art, holding what the scripts look up or have wired in the inspector.
using System.Collections.Generic;
using System.Reflection;
using AnimationOrTween;
using UnityEngine;

/// <summary>
/// Holds the two level builders and the helpers they share; every object is made with new
/// GameObject and AddComponent, and the Labels list is what Program.Show prints from.
/// </summary>
public static class Levels
{
    /// <summary>
    /// Registered to a builder that makes a single LevelLoader object; Program.Start loads this
    /// name first and then runs frames until the loaded level becomes Main.
    /// </summary>
    public const string Startup = "Startup";
    public const string Main = "IRT_01";   // the level LevelLoader loads

    // Road tiles are Length long; lanes are at x -3, 0 and 3, the truck is held between them.
    const float Length = 60, Lane = 3;

    /// <summary>Every label of the main level, for show.</summary>
    public static readonly List<UILabel> Labels = new List<UILabel>();

    /// <summary>
    /// Only registers builders under the two names; nothing is built until a level is loaded, so
    /// this must run before Player.LoadLevel, as Program.Start does.
    /// </summary>
    public static void Register()
    {
        Player.RegisterLevel(Startup, () => new GameObject("LevelLoader").AddComponent<LevelLoader>());
        Player.RegisterLevel(Main, BuildMain);
    }

    /// <summary>
    /// Several steps depend on order: the tagged container before GUIManager, StoreGUI before
    /// GameStats, PowerUpManager before TerrainManager, and some objects switched off while their
    /// fields are filled and switched back on afterwards.
    /// </summary>
    static void BuildMain()
    {
        // Each build starts the list afresh, so Show reports only labels made by this build of the
        // level.
        Labels.Clear();
        // Must exist, with its tag, before GUIManager is added below.
        Go("ManagerContainer").tag = "ManagerContainer";
        // Every GUI object is a child of this one, and Go positions children locally, so the whole
        // interface sits 1000 units up with it.
        Transform gui = Go("GUI", null, 0, 1000, 0).transform;   // out of the road's way

        // GUIManager's Awake makes the GameManager, which finds the container.
        GameObject guiManager = Go("GUIManager", gui);
        // GUIManager and GUISoundsDJ share one object, so a message sent to guiManager by the
        // toggle, Restart or LoadMainMenu buttons reaches both components.
        var gm = guiManager.AddComponent<GUIManager>();
        var dj = guiManager.AddComponent<GUISoundsDJ>();
        // Gives the DJ's clip fields silent, named clips; see Clips.
        Clips(dj);
        // The button object sends ToggleMusic to guiManager when clicked and is also stored as the
        // DJ's music button; the SFX and voice buttons follow the same pattern.
        dj.musicButton = Button("MusicButton", gui, guiManager, "ToggleMusic");
        dj.sfxButton = Button("SFXButton", gui, guiManager, "ToggleSFX");
        dj.voiceButton = Button("VoiceButton", gui, guiManager, "ToggleVOX");
        gm.lastHighScore = Label("HighScore", gui);
        GameObject errorBox = Go("ErrorBox", gui);
        gm.errorTitle = Label("ErrorTitle", errorBox.transform);
        gm.errorMessage = Label("ErrorMessage", errorBox.transform);
        // The OK tween lives inside the error box and plays in reverse, so clicking it disables
        // the box it sits in.
        Tween("ErrorOK", errorBox.transform, errorBox, false);
        // Hide runs first as an argument, so the box starts inactive and ErrorBoxIn switches it on
        // and plays forward.
        gm.errorBox = Tween("ErrorBoxIn", gui, Hide(errorBox), true);
        // Same pattern: the offer label's object starts hidden, and its CoinOfferIn trigger is
        // what GUIManager holds.
        gm.moCoinsBroButton = Tween("CoinOfferIn", gui, Hide(Label("CoinOffer", gui, "Get more coins in the store!").gameObject), true);

        var splash = Go("SplashManager", gui).AddComponent<SplashManager>();
        // The splash texts are not hidden; each trigger plays its text in reverse and then
        // disables it, so the screens start visible and are taken away.
        splash.splashScreens = new[] { Tween("Splash1", gui, Label("Splash1Text", gui, "Splash screen 1").gameObject, false),
                                       Tween("Splash2", gui, Label("Splash2Text", gui, "Splash screen 2").gameObject, false) };
        splash.duration = 1.5f;
        splash.fadeDuration = 0.5f;

        // StoreGUI starts before GameStats, whose Start refreshes the store's money labels.
        var store = Go("StoreGUI", gui).AddComponent<StoreGUI>();
        store.totalMoneyMainMenu = Label("MenuMoney", gui);
        store.totalMoneyStore = Label("StoreMoney", gui);
        // Four coin packs, with labels Pack1 to Pack4 and Pack1Cost to Pack4Cost, all with empty
        // text.
        store.coinPanels = new StoreGUI.StorePanel[4];
        for (int i = 0; i < 4; i++)
            store.coinPanels[i] = new StoreGUI.StorePanel { name = Label("Pack" + (i + 1), gui), cost = Label("Pack" + (i + 1) + "Cost", gui) };
        // The name labels' texts are the prefs keys of what was bought.
        string[] characters = { "Alex", "Hugh", "Lisa" };
        // One panel per character in the order Alex, Hugh, Lisa, the same order as the cab prefabs
        // in BuildTruck; purchaseTrigger is a tween with no target, so it tweens its own object.
        store.characterPanels = new StoreGUI.CharacterPanel[3];
        for (int i = 0; i < 3; i++)
            store.characterPanels[i] = new StoreGUI.CharacterPanel { name = Label(characters[i], gui, characters[i]),
                cost = Label(characters[i] + "Cost", gui), purchaseTrigger = Tween(characters[i] + "Bought", gui, null, true).gameObject };
        string[] powerUps = { "Guts", "GoldRush", "Plow" };
        store.powerUpPanels = new StoreGUI.PowerUpPanel[3];
        for (int i = 0; i < 3; i++)
        {
            // One rank indicator per possible rank, named like GutsRank1, GutsRank2 and so on up
            // to MAX_POWER_UP_RANK.
            var ranks = new GameObject[PowerUp.MAX_POWER_UP_RANK];
            for (int r = 0; r < ranks.Length; r++)
                ranks[r] = Tween(powerUps[i] + "Rank" + (r + 1), gui, null, true).gameObject;
            store.powerUpPanels[i] = new StoreGUI.PowerUpPanel { name = Label(powerUps[i], gui, powerUps[i]),
                cost = Label(powerUps[i] + "Cost", gui), rankIndicators = ranks };
        }
        string[] singleUses = { "HeadStart", "DoubleCoins", "ToolKit" };
        // Each single-use item gets a count label, such as HeadStartCount, beside its name and
        // cost labels.
        store.singleUsePanels = new StoreGUI.SingleUsePanel[3];
        for (int i = 0; i < 3; i++)
            store.singleUsePanels[i] = new StoreGUI.SingleUsePanel { name = Label(singleUses[i], gui, singleUses[i]),
                cost = Label(singleUses[i] + "Cost", gui), count = Label(singleUses[i] + "Count", gui) };

        var hud = Go("HUDManager", gui).AddComponent<HUDManager>();
        hud.distanceLabel = Label("Distance", gui);
        hud.moneyLabel = Label("Money", gui);
        hud.luckyNotifierTrigger = Tween("LuckyIn", gui, Hide(Label("Lucky", gui, "Lucky!").gameObject), true);
        hud.MeterMinScale = 0;
        hud.MeterMaxScale = 1;
        // This order, GUTS, GOLDRUSH, PLOW, is reused below for the power-up prefabs and, index by
        // index with items, for PowerUpManager's associations.
        PowerUp.Type[] types = { PowerUp.Type.GUTS, PowerUp.Type.GOLDRUSH, PowerUp.Type.PLOW };
        hud.powerUpNotifiers = new HUDManager.PowerUpNotifier[3];
        for (int i = 0; i < 3; i++)
        {
            // Names come from the enum's ToString, e.g. GUTSMeter, GUTSStart, GUTSEnd and GUTSPop.
            GameObject meter = Go(types[i] + "Meter", gui);
            // Start and Pop show the meter; End plays it in reverse and disables it afterwards.
            hud.powerUpNotifiers[i] = new HUDManager.PowerUpNotifier { type = types[i], meter = meter.transform,
                startTrigger = Tween(types[i] + "Start", gui, meter, true), endTrigger = Tween(types[i] + "End", gui, meter, false),
                meterTrigger = Tween(types[i] + "Pop", gui, meter, true) };
            // Hidden only after its triggers exist; EnableThenPlay in Tween switches it back on
            // when a start or pop trigger plays.
            Hide(meter);
        }
        // Order matters: the selector's button i and the association at index i both take
        // items[i].
        SingleUse.Type[] items = { SingleUse.Type.LEAD, SingleUse.Type.MONEY, SingleUse.Type.TOOL_KIT };
        hud.singleUseNotifiers = new HUDManager.SingleUseNotifier[3];
        for (int i = 0; i < 3; i++)
            hud.singleUseNotifiers[i] = new HUDManager.SingleUseNotifier { type = items[i],
                pickUpTrigger = Tween(items[i] + "PickedUp", gui, null, true), activateTrigger = Tween(items[i] + "Activated", gui, null, true) };

        // The selector's buttons follow SingleUseManager's indices: 0 LEAD, 1 MONEY, 2 TOOL_KIT.
        GameObject selectorObj = Go("SingleUseSelector", gui);
        Transform sel = selectorObj.transform;
        var selector = selectorObj.AddComponent<SingleUseSelector>();
        // The RenderHandler's collider is a 10 by 2 by 1 trigger box on the selector object
        // itself.
        selectorObj.AddComponent<RenderHandler>().myCollider = Box(selectorObj, new Vector3(10, 2, 1), true);
        // Disabled, so Show never prints it even though it has text.
        Label("SelectorTitle", sel, "Use an item?").enabled = false;
        // Starts inactive; SelectorIn enables it and plays forward, SelectorOut plays it back and
        // disables it.
        GameObject selectorPanel = Hide(Go("SelectorPanel", sel));
        selector.duration = 3;
        selector.bringIn = Tween("SelectorIn", sel, selectorPanel, true);
        selector.dismiss = Tween("SelectorOut", sel, selectorPanel, false);
        selector.buttons = new SingleUseSelector.SingleUseButton[3];
        for (int i = 0; i < 3; i++)
        {
            // Object and message share a name, e.g. SelectSingleUse1, so a host command can find
            // the button by that name and send it OnClick.
            GameObject button = Button("SelectSingleUse" + (i + 1), sel, selectorObj, "SelectSingleUse" + (i + 1));
            // The count label is a child of the button, so while the button is hidden Show's
            // ancestor check skips it.
            selector.buttons[i] = new SingleUseSelector.SingleUseButton { type = items[i], countLabel = Label("SelectCount" + (i + 1), button.transform),
                bringIn = Tween("ButtonIn" + (i + 1), sel, button, true), dismiss = Tween("ButtonOut" + (i + 1), sel, button, false) };
            Hide(button);
        }

        GameObject endObj = Go("EndScreen", gui);
        var end = endObj.AddComponent<EndScreen>();
        // EndPanel is a sibling of EndScreen under gui and EndBars sits inside the panel, so
        // showing the panel alone still leaves the bars hidden until EndBarsIn is clicked.
        GameObject endPanel = Go("EndPanel", gui), bars = Go("EndBars", endPanel.transform);
        end.endScreenEnable = Tween("EndScreenIn", gui, endPanel, true).gameObject;
        end.endScreen = Button("EndBarsIn", gui, endObj, "UpdateEndTotal");   // the bars come in with the banked total
        // With obj given, the tween goes on the EndBarsIn button itself and name and parent are
        // unused, so one click both sends UpdateEndTotal and shows the bars.
        Tween(null, null, bars, true, end.endScreen);
        end.deathDistanceLabel = Label("EndDistance", endPanel.transform);
        end.deathMoneyLabel = Label("EndMoney", endPanel.transform);
        end.deathTotalLabel = Label("EndTotal", endPanel.transform);
        end.myLabel = Label("EndThisRun", bars.transform);
        end.hsLabel = Label("EndBest", bars.transform);
        end.friendLabel = Label("EndRival", bars.transform);
        end.friendLabelName = Label("EndRivalName", bars.transform);
        Transform map = Go("Map", bars.transform).transform;
        end.mapPrefab = Player.Prefab("MapTile");
        end.startMapPos = Go("MapStart", map).transform;
        end.mapFinalPos = Go("MapEnd", map);
        end.myLinePos = Go("ThisRunLine", bars.transform);
        end.myLineScale = Go("ThisRunBar", bars.transform);
        end.myHSLinePos = Go("BestLine", bars.transform);
        end.myHSLineScale = Go("BestBar", bars.transform);
        end.friendPos = Go("RivalLine", bars.transform);
        end.friendScale = Go("RivalBar", bars.transform);
        end.blackScaleTop = Go("BlackTop", bars.transform);
        end.blackScaleBottom = Go("BlackBottom", bars.transform);
        end.labelLengthYellow = Go("BestTag", bars.transform);
        end.gradientLengthYellow = Go("BestGradient", bars.transform);
        end.labelLengthRed = Go("RivalTag", bars.transform);
        end.gradientLengthRed = Go("RivalGradient", bars.transform);
        GameObject nickname = Go("NicknamePanel", gui);
        // The text of this input is what Program's type command sets.
        end.nicknameField = Go("NicknameField", nickname.transform).AddComponent<UIInput>();
        end.nicknameBringIn = Tween("NicknameIn", gui, Hide(nickname), true);
        end.solicitationTrigger = Tween("SolicitIn", gui, Hide(Label("Solicit", gui, "Power-ups are in the store!").gameObject), true);
        end.delay = 1;
        // Leaving the end screen puts its bars back and hides it.
        foreach (string leave in new[] { "Restart", "LoadMainMenu" })
        {
            // Sends Restart or LoadMainMenu to guiManager; the button sits inside EndPanel, so it
            // disappears when the panel is hidden.
            GameObject button = Button(leave + "Button", endPanel.transform, guiManager, leave);
            // A second message component on the same button, so one click sends both messages.
            var back = button.AddComponent<UIButtonMessage>();
            back.target = endObj;
            back.functionName = "returnPositions";
            // Two more tweens on the button: one hides EndPanel, the next hides the solicitation
            // label, whose object is that trigger's tweenTarget.
            Tween(null, null, endPanel, false, button);
            Tween(null, null, end.solicitationTrigger.tweenTarget, false, button);
        }
        // Hidden last, after every tween that targets them is set up.
        Hide(bars);
        Hide(endPanel);

        var board = Go("LeaderBoardManager", gui).AddComponent<LeaderBoardManager>();
        // Rows gives three labels each, e.g. DistanceName1 to DistanceName3.
        board.DistanceName = Rows("DistanceName", gui);
        board.DistancePoints = Rows("DistancePoints", gui);
        board.DistanceNumber = Rows("DistanceRank", gui);
        board.CoinsName = Rows("CoinsName", gui);
        board.CoinsPoints = Rows("CoinsPoints", gui);
        board.CoinsNumber = Rows("CoinsRank", gui);
        Go("WebpageManager", gui).AddComponent<WebpageManager>();

        // Pickups, effects and tiles are assets; the pools and the tile spawner make the scene copies.
        GameObject coin = Pickup("Coin", "Money"), gem = Pickup("Gem", "MoneyGem");
        gem.AddComponent<Rotator>().angularVelocity = new Vector3(0, 180, 0);
        GameObject gutsPickup = PowerUpPickup("GutsPickup", PowerUp.Type.GUTS), goldPickup = PowerUpPickup("GoldRushPickup", PowerUp.Type.GOLDRUSH),
            plowPickup = PowerUpPickup("PlowPickup", PowerUp.Type.PLOW);
        GameObject leadPickup = SingleUsePickup("LeadPickup", SingleUse.Type.LEAD), cashPickup = SingleUsePickup("CashPickup", SingleUse.Type.MONEY),
            toolKitPickup = SingleUsePickup("ToolKitPickup", SingleUse.Type.TOOL_KIT);

        var intensity = Go("IntensityManager").AddComponent<IntensityManager>();
        intensity.startingMinInterval = 60;
        intensity.startingMaxInterval = 200;
        intensity.finalMinInterval = 60;
        intensity.finalMaxInterval = 150;
        intensity.finalIntensityTime = 30;
        intensity.startingHardTileChance = 0;
        intensity.finalHardTileChance = 50;
        intensity.startingBaseSpeed = 20;
        intensity.finalBaseSpeed = 30;
        intensity.startingPowerUpChance = 20;
        intensity.finalPowerUpChance = 50;
        intensity.powerUpChancePerRank = 5;
        intensity.luckyChancePercent = 50;

        // PowerUpManager starts before TerrainManager, which reads its single-use associations.
        var powerUpManager = Go("PowerUpManager").AddComponent<PowerUpManager>();
        // Same order as types: guts, gold rush, plow.
        powerUpManager.powerUpPrefabs = new[] { gutsPickup.GetComponent<PowerUpObj>(), goldPickup.GetComponent<PowerUpObj>(), plowPickup.GetComponent<PowerUpObj>() };
        powerUpManager.singleUseAssociations = new PowerUpManager.PowerUpSingleUse[3];
        for (int i = 0; i < 3; i++)
            powerUpManager.singleUseAssociations[i] = new PowerUpManager.PowerUpSingleUse { powerUpType = types[i], singleUseType = items[i] };
        powerUpManager.PowerupSpeed = 35;
        // The chained assignment sets all three durations to 5.
        powerUpManager.gutsDuration = powerUpManager.goldrushDuration = powerUpManager.plowDuration = 5;
        powerUpManager.gutsMeterBonusTime = powerUpManager.plowMeterBonusTime = 0.5f;
        powerUpManager.goldrushMeterBonusTime = 0.1f;
        // Each of the three per-rank multipliers is 0.25.
        powerUpManager.gutsMultiplierPerRank = powerUpManager.goldrushMultiplierPerRank = powerUpManager.plowMultiplierPerRank = 0.25f;

        var stats = Go("GameStats").AddComponent<GameStats>();
        stats.notifyDistance = 200;
        stats.distanceNotifierLabel = Label("DistanceNotice", gui);
        stats.distanceNotifierTrigger = Tween("DistanceNoticeIn", gui, null, true);
        stats.milestoneNotifierLabel = Label("MilestoneNotice", gui);
        stats.milestoneNotifierTrigger = Tween("MilestoneNoticeIn", gui, null, true);
        stats.WorldToGUIDistance = 0.5f;
        stats.distanceUnit = "m";
        stats.moneyUnit = "";
        stats.coinValue = 1;
        stats.gemValue = 5;
        stats.damageObjValue = 3;
        stats.pinataCoinDelay = 0.1f;

        // A fork sets off slow motion, a camera blend and speed lines, one after the other.
        GameObject effects = Go("Effects");
        GameObject triggerObj = Go("TriggerManager");
        // A DeathTrigger hit calls DieFromTrigger on the trigger manager's own object; a SlowMo
        // hit sends OnClick to Effects, which gets the SequentialMessenger below. The fork boxes
        // in each tile set and the hard tiles' death boxes carry these two tags.
        triggerObj.AddComponent<TriggerManager>().triggers = new[] {
            new TriggerManager.TriggerInfo { tag = "DeathTrigger", target = triggerObj, functionName = "DieFromTrigger" },
            new TriggerManager.TriggerInfo { tag = "SlowMo", target = effects, functionName = "OnClick" } };

        // Returns the truck's transform and hands back the main camera, which the speed lines and
        // the messenger chain need.
        Transform truck = BuildTruck(out GameObject camera);

        var slowMo = Go("SlowMo").AddComponent<SlowMo>();
        slowMo.slowMoTime = 0.3f;
        slowMo.slowDownDuration = 0.3f;
        slowMo.speedUpDuration = 0.7f;
        GameObject speedLines = Go("SpeedLines");
        speedLines.active = false;   // PrefabSpawner reads its fields in Awake
        var spawner = speedLines.AddComponent<PrefabSpawner>();
        spawner.parentTransform = camera.transform;
        spawner.prefab = Player.Prefab("SpeedLinesFx");
        // Switched back on only after parentTransform and prefab are set.
        speedLines.active = true;
        // Run in list order with delays 0, 0, 0.2, 1 and 0: slow motion, speed lines, camera
        // blend, blend back, then the lines are destroyed.
        effects.AddComponent<SequentialMessenger>().messengers = new[] {
            Message(slowMo.gameObject, "StartSlowMo", 0), Message(speedLines, "Spawn", 0), Message(camera, "Blend", 0.2f),
            Message(camera, "BlendBack", 1), Message(speedLines, "Destroy", 0) };

        GameObject uiCamera = Go("UICamera");
        uiCamera.AddComponent<Camera>();
        var viewport = uiCamera.AddComponent<UIViewport>();
        // Both corners are children of the truck, 20 units ahead, so the viewport rectangle from x
        // -4 to 4 and y 4 to 0 travels with it.
        viewport.topLeft = Go("ViewTopLeft", truck, -4, 4, 20).transform;
        viewport.bottomRight = Go("ViewBottomRight", truck, 4, 0, 20).transform;

        // The road: TerrainManager with its spawner, pool and the truck stop every run starts from.
        GameObject terrain = Go("TerrainManager");
        var terrainManager = terrain.AddComponent<TerrainManager>();
        terrainManager.truck = truck;
        terrainManager.spawnDistance = 100;
        terrainManager.destroyDistance = 20;
        terrainManager.yTileDistance = 500;
        terrainManager.coinAnimationDelay = 0.05f;
        terrainManager.defaultFogDensity = 0.02f;
        terrainManager.preparedFogDensity = 0.01f;
        terrainManager.chanceToSpawnGem = 20;
        terrainManager.singleUseChanceStep = 20;
        terrainManager.maxSingleUseChance = 100;
        terrainManager.singleUsePrefabs = new[] { leadPickup.GetComponent<SingleUseObj>(), cashPickup.GetComponent<SingleUseObj>(), toolKitPickup.GetComponent<SingleUseObj>() };
        // Unparented and placed at z -1000; its 12 by 4 by 1 trigger box spans all three lanes.
        terrainManager.milestoneMarker = Go("Milestone", null, 0, 1, -1000, "Milestone");
        Box(terrainManager.milestoneMarker, new Vector3(12, 4, 1), true);
        // The truck stop tile is built in the scene rather than from Player.Prefab, and with an
        // empty lane string it has no coin trails.
        Tile(Go("Terrain_TruckStop_01"), "");

        GameObject poolObj = Go("PoolManager", terrain.transform, 0, -100, 0);
        poolObj.active = false;   // the pools are filled in Awake
        // The chained assignment stores the pool on TerrainManager and keeps a local handle for
        // filling it.
        var pool = terrainManager.pool = poolObj.AddComponent<PoolManager>();
        pool.coinPrefab = coin;
        pool.coinLeftPrefab = Pickup("CoinLeft", "MoneyLeft");
        pool.coinRightPrefab = Pickup("CoinRight", "MoneyRight");
        pool.coinBoostPrefab = Pickup("CoinBoost", "MoneyBoost");
        pool.gemPrefab = gem;
        pool.gutsPrefab = gutsPickup;
        // Field names and pickups differ: moneyPrefab takes the gold rush pickup, luckyPrefab the
        // LEAD one and doublePrefab the MONEY one.
        pool.moneyPrefab = goldPickup;
        pool.plowPrefab = plowPickup;
        pool.luckyPrefab = leadPickup;
        pool.doublePrefab = cashPickup;
        pool.toolKitPrefab = toolKitPickup;
        pool.gemExplosionPrefab = Explosion("GemExplosion");
        pool.treeExplosionPrefab = Explosion("TreeExplosion");
        pool.rockExplosionPrefab = Explosion("RockExplosion");
        pool.maxExplosions = 3;
        // Reactivated only after every prefab field is set.
        poolObj.active = true;

        GameObject spawnerObj = Go("TileSpawner", terrain.transform, 0, -200, 0);
        spawnerObj.active = false;   // the tile pools are made in Awake
        var tiles = terrainManager.spawner = spawnerObj.AddComponent<TileSpawner>();
        tiles.shouldUsePrefab = true;
        // Tutorial tiles: a left trail, a right trail, one trail over all lanes, then a tile with
        // no coins.
        tiles.tutorialOneTilesPrefab = new[] { Tile(Player.Prefab("TutorialLeft"), "L") };
        tiles.tutorialTwoTilesPrefab = new[] { Tile(Player.Prefab("TutorialRight"), "R") };
        tiles.tutorialThreeTilesPrefab = new[] { Tile(Player.Prefab("TutorialBoost"), "*") };
        tiles.tutorialCompleteTilesPrefab = new[] { Tile(Player.Prefab("TutorialDone"), "") };
        // Two sets, Set0 and Set1, built the same way.
        tiles.tileSetsPrefab = new TerrainManager.TerrainTileSet[2];
        for (int s = 0; s < 2; s++)
        {
            string set = "Set" + s;
            var tileSet = tiles.tileSetsPrefab[s] = new TerrainManager.TerrainTileSet();
            tileSet.blank = new[] { Tile(Player.Prefab(set + "Blank"), "") };
            TerrainTile fork = Tile(Player.Prefab(set + "Fork"), "");
            fork.gameObject.tag = "YTile";
            // A 12 by 4 by 1 trigger tagged SlowMo halfway along the fork (z 30), wide enough to
            // cover x -6 to 6, so the truck hits it in any lane.
            GameObject forkTrigger = Box(Go("Fork", fork.transform, 0, 1, Length / 2, "SlowMo"), new Vector3(12, 4, 1), true).gameObject;
            // Set 0's fork points to set 1 and set 1's fork to set 0, so the forks alternate
            // between the two sets.
            forkTrigger.AddComponent<YTileTrigger>().tileSetIndex = 1 - s;
            forkTrigger.AddComponent<DebugPrinter>();
            tileSet.y = new[] { fork };
            // A pooled tile sits in one place at a time, so each kind is listed four times (four copies).
            TerrainTile easyA = Tile(Player.Prefab(set + "EasyA"), "CLR"), easyB = Tile(Player.Prefab(set + "EasyB"), "C", true);
            tileSet.gameEasy.normal = new[] { easyA, easyB, easyA, easyB };
            TerrainTile gutsTile = Tile(Player.Prefab(set + "GutsMode"), "CLR");
            // The guts tile has one ramp in the centre lane at z 20.
            Obstacle(gutsTile, "Ramp", 0, 20);
            TerrainTile plowTile = Tile(Player.Prefab(set + "PlowMode"), "");
            // lane runs from -1 to 1, so rocks sit at x -3, 0 and 3, all at z 30, blocking every
            // lane.
            for (int lane = -1; lane <= 1; lane++)
                Obstacle(plowTile, "Rock", lane * Lane, 30);
            TerrainTile goldTile = Tile(Player.Prefab(set + "GoldRushMode"), "CLR");
            // The same array objects are shared between the easy and hard groups of a tile set.
            tileSet.gameEasy.gutsMode = tileSet.gameHard.gutsMode = new[] { gutsTile, gutsTile, gutsTile, gutsTile };
            tileSet.gameEasy.goldrushMode = tileSet.gameHard.goldrushMode = new[] { goldTile, goldTile, goldTile, goldTile };
            tileSet.gameEasy.plowMode = tileSet.gameHard.plowMode = new[] { plowTile, plowTile, plowTile, plowTile };
            // Hard tiles block the centre lane and have a deadly left lane: a cliff, or a death trigger.
            TerrainTile hardA = Tile(Player.Prefab(set + "HardA"), "R", false, true), hardB = Tile(Player.Prefab(set + "HardB"), "R");
            Obstacle(hardA, "Rock", 0, 45);
            Obstacle(hardB, "Tree", 0, 45);
            // Obstacle makes a solid box, so the death box, 3 units left of centre, is turned into
            // a trigger afterwards.
            Obstacle(hardB, "DeathTrigger", -Lane, 30).isTrigger = true;
            tileSet.gameHard.normal = new[] { hardA, hardB, hardA, hardB };
        }
        // Reactivated once both tile sets and the tutorial tiles are in place.
        spawnerObj.active = true;
    }

    // The truck: cab and trailer, body with the physics, camera rig; the sound manager will live under it.
    static Transform BuildTruck(out GameObject camera)
    {
        // Unparented, 10 units along z; the cab, trailer, body and camera rig below are its
        // children, but the trailer pivot is not.
        GameObject truckObj = Go("Truck", null, 0, 0, 10);
        Transform t = truckObj.transform;
        var truck = truckObj.AddComponent<Truck>();
        Clips(truck);
        truck.animController = Go("AnimController", t).transform;
        truck.animController.gameObject.AddComponent<TriggerTurnAnimation>();
        // The cab sits under the animation controller, so anything that moves the controller
        // carries the cab with it.
        GameObject cab = Go("Cab", truck.animController);
        cab.AddComponent<Animation>();
        cab.AddComponent<TriggerLeanAnimation>();
        truck.theCab = cab.transform;
        truck.cabModelParent = Go("CabModel", cab.transform).transform;
        // Index order Alex, Hugh, Lisa matches the store's character panels.
        truck.cabModelPrefabs = new[] { Player.Prefab("Cab_Alex"), Player.Prefab("Cab_Hugh"), Player.Prefab("Cab_Lisa") };
        GameObject shadow = Go("Shadow", cab.transform);
        shadow.AddComponent<RotationHelper>();
        truck.shadows = new[] { shadow };
        // A child of the truck, 6 units behind it.
        truck.theTrailer = Go("Trailer", t, 0, 0, -6).transform;
        // The trailer's pivot trails the truck on its own and the trailer looks away from it.
        var pivot = Go("TrailerPivot", null, 0, 0, -4).AddComponent<TrailerRotationTargetObj>();
        pivot.target = t;
        pivot.moving = 1;
        truck.theTrailerTarget = pivot;
        var trailer = truck.theTrailer.gameObject.AddComponent<TrailerRotationObj>();
        trailer.target = pivot.transform;
        trailer.rotationTarget = cab.transform;
        truck.invincibleGlow = Go("InvincibleGlow", t).AddComponent<ParticleEmitter>();
        truck.boost1 = Go("Boost1", t).AddComponent<ParticleSystem>();
        truck.boost2 = Go("Boost2", t).AddComponent<ParticleSystem>();
        truck.leadSpeed = 40;
        truck.leadDistance = 300;
        truck.boost = 15;
        truck.zeroToSixty = 2;
        truck.minFullStrafingSpeed = 4;
        truck.maxFullStrafingSpeed = 8;
        truck.cabStrafeModifier = 0.05f;
        truck.cabSlideModifier = 0.02f;
        truck.trailerStrafeModifier = 0.1f;
        truck.trailerSlideModifier = 0.04f;

        GameObject bodyObj = Go("TruckBody", t, 0, 1, 0);
        bodyObj.AddComponent<Rigidbody>();
        var body = bodyObj.AddComponent<TruckBody>();
        // A solid 2 by 2 by 4 box, unlike the trigger boxes on pickups and forks.
        body.myCollider = Box(bodyObj, new Vector3(2, 2, 4), false);
        body.heightCap = 2;
        body.boostHeightCap = 4;
        body.cappedHeightGravity = 30;
        // 340 equals 360 minus 20, the same 20 degrees on the other side when angles are counted
        // from 0 to 360.
        body.maxLeftAngle = 20;
        body.minRightAngle = 340;
        body.maxDownAngle = 20;
        body.minUpAngle = 340;
        body.balancingSpeed = 30;
        body.autoBalanceSpeed = 30;

        // The chase camera looks at the truck from the animated rig that follows it.
        GameObject rig = Go("CameraRig", t, 0, 4, -10);
        rig.AddComponent<Animation>();
        // Tagged MainCamera and placed at the rig's origin.
        camera = Go("Main Camera", rig.transform, 0, 0, 0, "MainCamera");
        camera.AddComponent<Camera>();
        var look = camera.AddComponent<LookAtForCamera>();
        look.truckCamera = rig;
        look.target = t;
        look.blendSpeed = 0.5f;
        look.cameraHeight = 4;
        look.targetLerpAmount = new Vector3(0.5f, 0.5f, 1);
        return t;
    }

    // A road tile: ground (none under the left lane on a cliff), end, one coin trail per lane letter (C, L, R;
    // "*" is one trail across all lanes), gems, power-up points "0".."2" and a single-use point on the centre lane, spawn points.
    static TerrainTile Tile(GameObject root, string lanes, bool gemInTrail = false, bool cliff = false)
    {
        Transform t = root.transform;
        // Left edge of the ground: -6 normally, -Lane / 2 = -1.5 on a cliff.
        float left = cliff ? -Lane / 2 : -6;
        // Ground centre x is (left + 6) / 2 and width is 6 - left: normally 0 and 12 (x -6 to 6),
        // on a cliff 2.25 and 7.5 (x -1.5 to 6). It is 1 thick at y -0.5, so its top is y 0, and
        // it runs from z 0 to 60.
        Box(Go("Ground", t, (left + 6) / 2, -0.5f, Length / 2, "Terrain"), new Vector3(6 - left, 1, Length), false);
        var trails = new List<Transform>();
        foreach (char lane in lanes)
        {
            Transform trail = Go("Trail" + lane, t).transform;
            // Five rows sit at z 10, 18, 26, 34 and 42. "LCR".IndexOf gives 0, 1 or 2, so x is -1,
            // 0 or 1 and the point lands at -3, 0 or 3. '*' puts one point in every lane (15
            // points), and any other letter gives -2 and an empty trail. With gemInTrail, the
            // third row at z 26 is tagged MoneyGem.
            for (int k = 0; k < 5; k++)
                for (int x = -1; x <= 1; x++)
                    if (lane == '*' || x == "LCR".IndexOf(lane) - 1)
                        Go("Point", trail, x * Lane, 1, 10 + 8 * k, gemInTrail && k == 2 ? "MoneyGem" : null);
            trails.Add(trail);
        }
        Transform gems = Go("Gems", t).transform, powerUps = Go("PowerUps", t).transform;
        for (int i = 0; i < 3; i++)
        {
            // Gems sit at x -3, 0 and 3 at z 20; the power-up points 0, 1 and 2 all share the
            // centre at z 52.
            Go("Gem", gems, (i - 1) * Lane, 1, 20);
            Go(i.ToString(), powerUps, 0, 1, 52);
        }
        var tile = root.AddComponent<TerrainTile>();
        // End marks where the next tile joins, one full Length (60) ahead.
        tile.nextTerrainTile = Go("End", t, 0, 0, Length).transform;
        tile.coinTrailParents = trails.ToArray();
        tile.gemParent = gems;
        tile.powerUpParent = powerUps;
        tile.singleUseSpawnPoint = Go("SingleUsePoint", t, 0, 1, 56).transform;
        // Two truck spawn points on the centre line, at z 5 and z 30.
        tile.truckSpawnPoints = new[] { Go("Spawn", t, 0, 0, 5).transform, Go("Spawn", t, 0, 0, 30).transform };
        // The truck is held between the outer lanes, x -3 to 3.
        tile.truckMinX = -Lane;
        tile.truckMaxX = Lane;
        return tile;
    }

    static BoxCollider Obstacle(TerrainTile tile, string tag, float x, float z)
    {
        // A solid 2-unit cube whose bottom rests at y 0, named and tagged by tag; the collider is
        // returned so a caller can turn it into a trigger.
        return Box(Go(tag, tile.transform, x, 1, z, tag), new Vector3(2, 2, 2), false);
    }

    static GameObject Pickup(string name, string tag)
    {
        GameObject p = Player.Prefab(name);
        p.tag = tag;
        // A unit trigger box on the pickup itself, unlike power-up pickups, whose trigger is on a
        // child.
        Box(p, Vector3.one, true);
        p.AddComponent<ReferenceHelper>();
        // The Animation added in the same statement becomes the AnimationManager's animationObj.
        p.AddComponent<AnimationManager>().animationObj = p.AddComponent<Animation>();
        return p;
    }

    // Power-up and single-use pickups carry their script on the object and the trigger on a child.
    static GameObject PowerUpPickup(string name, PowerUp.Type type)
    {
        GameObject p = Player.Prefab(name);
        Box(Go("Trigger", p.transform, 0, 0, 0, "PowerUp"), Vector3.one, true);
        var obj = p.AddComponent<PowerUpObj>();
        obj.type = type;
        Clips(obj);
        p.AddComponent<ReferenceHelper>();
        return p;
    }

    static GameObject SingleUsePickup(string name, SingleUse.Type type)
    {
        GameObject p = Player.Prefab(name);
        Box(Go("Trigger", p.transform, 0, 0, 0, "SingleUse"), Vector3.one, true);
        var obj = p.AddComponent<SingleUseObj>();
        obj.type = type;
        Clips(obj);
        p.AddComponent<ReferenceHelper>();
        return p;
    }

    static GameObject Explosion(string name)
    {
        GameObject p = Player.Prefab(name);
        Go("Debris", p.transform).AddComponent<TimedDestroy>().DestroyDelay = 0.3f;
        p.AddComponent<ActivationManager>().duration = 0.5f;
        return p;
    }

    static GameObject Go(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = null)
    {
        var go = new GameObject(name);
        // The parent is set before localPosition, so x, y and z are relative to the parent;
        // without one they are world coordinates.
        if (parent != null)
            go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        if (tag != null)
            go.tag = tag;
        return go;
    }

    static GameObject Hide(GameObject go)
    {
        // Returns the same object so calls can nest, as in Tween(..., Hide(x), true).
        go.active = false;
        return go;
    }

    static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    static UILabel Label(string name, Transform parent, string text = "")
    {
        var label = Go(name, parent).AddComponent<UILabel>();
        label.text = text;
        // Every label goes through here, so Labels holds all of them for Show.
        Labels.Add(label);
        return label;
    }

    static List<UILabel> Rows(string name, Transform parent)
    {
        var rows = new List<UILabel>();
        for (int i = 1; i <= 3; i++)
            rows.Add(Label(name + i, parent));
        return rows;
    }

    // An NGUI tween that shows or hides target (itself when null) on OnClick; on obj when given.
    static UIButtonTween Tween(string name, Transform parent, GameObject target, bool show, GameObject obj = null)
    {
        // When obj is given, name and parent are ignored and the tween joins obj's other
        // components.
        var tween = (obj ?? Go(name, parent)).AddComponent<UIButtonTween>();
        tween.tweenTarget = target;
        // Showing plays forward and leaves the target on; hiding plays in reverse and disables the
        // target afterwards.
        tween.playDirection = show ? Direction.Forward : Direction.Reverse;
        // Inactive targets are enabled first, which is how hidden panels come back.
        tween.ifDisabledOnPlay = EnableCondition.EnableThenPlay;
        tween.disableWhenFinished = show ? DisableCondition.DoNotDisable : DisableCondition.DisableAfterReverse;
        return tween;
    }

    // An NGUI button that sends functionName to target on OnClick.
    static GameObject Button(string name, Transform parent, GameObject target, string functionName)
    {
        GameObject go = Go(name, parent);
        var message = go.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = functionName;
        // Returns the object rather than the message, so callers can add more components such as a
        // second message or a tween.
        return go;
    }

    static SequentialMessenger.Messenger Message(GameObject recipient, string functionName, float delay)
    {
        return new SequentialMessenger.Messenger { recipient = recipient, functionName = functionName, delay = delay };
    }

    // Blank art: every AudioClip field gets a silent clip named after the field, arrays three of them.
    static void Clips(Component c)
    {
        // GetFields() with no flags lists public fields; a field named hit gets a clip named hit,
        // and an array field named hits gets hits0, hits1 and hits2.
        foreach (FieldInfo f in c.GetType().GetFields())
            if (f.FieldType == typeof(AudioClip))
                f.SetValue(c, new AudioClip { name = f.Name });
            else if (f.FieldType == typeof(AudioClip[]))
                f.SetValue(c, new[] { new AudioClip { name = f.Name + "0" }, new AudioClip { name = f.Name + "1" }, new AudioClip { name = f.Name + "2" } });
    }
}
