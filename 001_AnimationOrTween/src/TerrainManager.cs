/*
 * Streams a road of pooled terrain tiles ahead of the truck and recycles them behind it, filling
 * each new tile with coins, gems, power-ups and single-use pickups. Start registers the manager
 * and Initialize seeds the chain from a named truck-stop tile; after that, each Update does four
 * things in order. It refreshes which tile is under the truck, asks GetTiles for the pool that
 * fits the current state, lets SpawnTiles attach one tile at the end of the chain, and hands the
 * oldest queued tile back to the spawner once it is far enough behind. tileQueue, lastSpawnedTile
 * and the Z markers lastYTileZ and lastPowerUpZ are shared by spawning, the reward conversion in
 * SpawnPowerUpRewardTiles and ClearTilesAhead.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TerrainManager : GameManaged
{
    /// <summary>
    /// Every spawn, recycle and under-truck test compares tile Z positions against this transform's
    /// Z.
    /// </summary>
    public Transform truck;
    public PoolManager pool;
    public TileSpawner spawner;
    /// <summary>
    /// A new tile is spawned whenever the end of the last spawned tile is less than this far ahead
    /// of the truck.
    /// </summary>
    public float spawnDistance;
    /// <summary>
    /// The oldest tile is recycled once its start is more than this far behind the truck and the
    /// truck has left it.
    /// </summary>
    public float destroyDistance;
    /// <summary>
    /// Once the truck has travelled more than this past lastYTileZ, GAME state draws the next tile
    /// from the current set's y array.
    /// </summary>
    public float yTileDistance;
    private int currTileSet;
    /// <summary>
    /// Holds tiles in spawn order, so Peek always returns the tile farthest back.
    /// </summary>
    private Queue<GameObject> tileQueue; // tiles in front of truck
    private TerrainTile lastSpawnedTile; // tile end of the game space
    /// <summary>
    /// Z of the start of the last y-set tile, or of any tile spawned while a power-up was running.
    /// </summary>
    private float lastYTileZ;
    private TerrainTile currTile;
    public float coinAnimationDelay;
    public float defaultFogDensity;
    public float preparedFogDensity;
    /// <summary>
    /// Chance passed to Utils.RandomChance for turning a plain coin into a gem while the GREEDY
    /// attachment is equipped.
    /// </summary>
    public int chanceToSpawnGem;
    /// <summary>
    /// Z of the last power-up spawn or reward start; the gap from here to a new tile sets the
    /// power-up chance.
    /// </summary>
    private float lastPowerUpZ;
    public int singleUseChanceStep;
    public int maxSingleUseChance;
    /// <summary>
    /// Chance of a single-use pickup on a reward tile. It is loaded from and saved to the
    /// "SingleUseChance" stat.
    /// </summary>
    private int currSingleUseChance;
    /// <summary>
    /// Allows at most one single-use pickup per reward conversion; it is cleared in
    /// SpawnPowerUpRewardTiles.
    /// </summary>
    private bool spawnedSingleUseThisReward;
    public SingleUseObj[] singleUsePrefabs;
    /// <summary>
    /// Maps a power-up type to the single-use prefab mapped to it; Start builds it.
    /// </summary>
    private Dictionary<PowerUp.Type, GameObject> singleUsePickups;
    /// <summary>
    /// Lead state from the previous GetTiles call, so blank tiles continue for one more pick after
    /// lead ends.
    /// </summary>
    private bool leadWasActive;
    public GameObject milestoneMarker;
    /// <summary>
    /// Last run's distance. It is zeroed once the milestone marker has been placed.
    /// </summary>
    private int prevDistance;

    private TerrainTile[] tutorialOneTiles
    {
        get { return spawner.tutorialOneTiles; }
    }

    private TerrainTile[] tutorialTwoTiles
    {
        get { return spawner.tutorialTwoTiles; }
    }

    private TerrainTile[] tutorialThreeTiles
    {
        get { return spawner.tutorialThreeTiles; }
    }

    private TerrainTile[] tutorialCompleteTiles
    {
        get { return spawner.tutorialCompleteTiles; }
    }

    private TerrainTileSet[] tileSets
    {
        get { return spawner.tileSets; }
    }

    public int CurrTileSet
    {
        set { currTileSet = value; }
    }

    public TerrainTile CurrTile
    {
        get { return currTile; }
    }

    /// <summary>
    /// Tiles can slope, so the lower of the current tile's start and end heights is returned.
    /// </summary>
    public float CurrTileMinY
    {
        get
        {
            var tile = CurrTile;
            return Mathf.Min(tile.transform.position.y, tile.nextTerrainTile.position.y);
        }
    }

    /// <summary>
    /// Registers with GameManager and loads the saved single-use chance. A stored 0, which
    /// ResetSingleUseChance writes, becomes one step; for example, a step of 5 turns 0 into 5.
    /// </summary>
    void Start()
    {
        GameManager.TerrainManagerObj = this;
        GameManager.ManagedObjects.Add("TerrainManager", this);
        tileQueue = new Queue<GameObject>();
        currSingleUseChance = StatsManager.Instance.GetInt("SingleUseChance");
        if (currSingleUseChance == 0)
            currSingleUseChance = singleUseChanceStep;
        singleUsePickups = new Dictionary<PowerUp.Type, GameObject>();
        // Needs PowerUpManagerObj to be assigned already. Dictionary.Add throws if two prefabs map
        // to the same power-up type.
        foreach(var single in singleUsePrefabs)
        {
            var type = GameManager.PowerUpManagerObj.PowerUpTypesBySingleUse[single.type];
            singleUsePickups.Add(type, single.gameObject);
        }
    }

    /// <summary>
    /// Returns every queued tile to the spawner, empties the queue and picks a random tile set, so
    /// each run starts fresh.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        foreach (var tile in tileQueue)
        {
            spawner.Reset(tile.GetComponent<TerrainTile>());
        }
        tileQueue.Clear();
        currTileSet = UnityEngine.Random.Range(0, tileSets.Length);

        // The chain restarts at this scene tile, and the first spawn attaches at its
        // nextTerrainTile.
        lastSpawnedTile = GameObject.Find("Terrain_TruckStop_01").GetComponent<TerrainTile>();

        lastYTileZ = truck.position.z;
        // Starts the power-up gap at startingMinInterval. With the truck at 0 and an interval of
        // 200, this gives -200, so a tile at z=0 already counts a distance of 200.
        lastPowerUpZ = truck.position.z - GameManager.IntensityManagerObj.startingMinInterval;
        prevDistance = StatsManager.Instance.GetInt("realPrevRunDistance");
    }

    void Update()
    {
        // While paused, the queued rigidbodies are put to sleep every frame and the rest of Update
        // is skipped. On the first frame after the pause they are woken.
        if (GameManager.CurrFrameState == GameManager.GameState.GAME_PAUSE)
        {
            PausePhysics();
            return;
        }
            
        else if (GameManager.LastFrameState == GameManager.GameState.GAME_PAUSE)
            ResumePhysics();
        
        // Nothing has been seeded yet, so there is no chain to extend.
        if (lastSpawnedTile == null){
            return;
        }
            
        UpdateCurrTile();
        
        Vector3 nextTilePosition = lastSpawnedTile.nextTerrainTile.position;
		// Gap from the truck to the end of the chain. With the end at 350 and the truck at 260,
		// the gap is 90.
		float distance = nextTilePosition.z - truck.position.z;

        PowerUp.Type type = GameManager.PowerUpManagerObj.CurrentPowerUp;
        
		// At most one tile is added per frame, so a fast truck makes the chain catch up over
		// several frames. With spawnDistance 100, a gap of 90 spawns a tile.
		if (distance < spawnDistance) {
		    var tiles = GetTiles();
		    //if this line's statement is not true, 
		    //then we're coming off a reward
			if (tiles == tileSets[currTileSet].y || type != PowerUp.Type.NONE)
				lastYTileZ = nextTilePosition.z;                
            SpawnTiles(1, tiles, type);
            if (GameManager.CurrFrameState==GameManager.GameState.TUTORIAL_PART_4)
                GameManager.ProgressTutorial();
		}
		// The queue must hold a tile by now, since Queue.Peek throws when it is empty.
		TerrainTile firstTile = tileQueue.Peek ().GetComponent<TerrainTile> ();
        // get distance behind truck
        var firstDistance = truck.position.z - firstTile.transform.position.z;
		// Only the oldest tile is checked, and at most one is recycled per frame. With the truck
		// at 500, a start of 380 and destroyDistance 100, the tile goes, unless its end is past
		// 500 and it still spans the truck.
		if (!IsUnderTruck (firstTile) && firstDistance > destroyDistance) {
			GameObject tileObj = tileQueue.Dequeue ();
			spawner.Reset (tileObj.GetComponent<TerrainTile> ());
		}
	}

    /// <summary>
    /// Picks the first queued tile whose span holds the truck's Z and falls back to lastSpawnedTile
    /// if none does. Leaving a PLOW reward tile turns off the truck's invincible glow.
    /// </summary>
    public void UpdateCurrTile()
    {
        var last = currTile;
        currTile = lastSpawnedTile;
        foreach(var tileObj in tileQueue)
        {
            var tile = tileObj.GetComponent<TerrainTile>();
            if (IsUnderTruck(tile))
            {
                currTile = tile;
                break;
            }
        }
        if (last != null
            && currTile != null
            && last.RewardType == PowerUp.Type.PLOW
            && currTile.RewardType != PowerUp.Type.PLOW)
        {
            GameManager.TruckObj.invincibleGlow.emit = false;
        }
    }

    // spawns given number of custom tiles at the end of the tile queue
    void SpawnTiles(int number, TerrainTile[] tiles, PowerUp.Type powerUpType, bool isRewardTile = false)
    {
        // An empty pool, such as a mode array never filled in the inspector, spawns nothing.
        if (tiles.Length == 0)
            return;
        for (int i = 0; i < number; i++)
        {
            // Each tile is placed where the previous tile's nextTerrainTile marker sits, which
            // keeps the road continuous.
            Vector3 newTilePosition = lastSpawnedTile.nextTerrainTile.position;

            int randInt = UnityEngine.Random.Range(0, tiles.Length);
            TerrainTile newTile = tiles[randInt];

            // if we chose a tile already in the queue, don't spawn it again
            if (tileQueue.Contains(newTile.gameObject))
            {
	            // Because tiles are single pooled instances, a queued tile can't be placed twice.
	            // The loop scans the pool in order for the first tile not in the queue.
	            TerrainTile defaultNoRepeatTile = tiles[0];
                int index = 0;
                if (tiles.Length > 1)
                {
                    while (index < tiles.Length && tileQueue.Contains(defaultNoRepeatTile.gameObject))
                    {
                        defaultNoRepeatTile = tiles[index];
                        index++;
                    }
                }
                // If every tile in the pool is queued, the first blank tile of set 0 is used. If
                // that is queued too, random easy normal tiles of set 0 are drawn until one is
                // free.
                if (tileQueue.Contains(defaultNoRepeatTile.gameObject))
                {
                    if (!tileQueue.Contains(tileSets[0].blank[0].gameObject))
                    {
                        newTile = tileSets[0].blank[0];
                    }
                    else
                    {
                        while (tileQueue.Contains(newTile.gameObject))
                        {
                            newTile = tileSets[0].gameEasy.normal[UnityEngine.Random.Range(0, tileSets[0].gameEasy.normal.Length)];
                        }
                    }
                }
                else
                {
                    newTile = defaultNoRepeatTile;
                }
            }
            // The spawner repositions the pooled tile instance instead of creating a new one.
            spawner.Move(newTile, newTilePosition);

			GameObject newTileObj = newTile.gameObject;
			tileQueue.Enqueue(newTileObj);
			// Advances the chain end, so the next spawn starts at this tile's nextTerrainTile.
			lastSpawnedTile = newTile;
            // Places the marker at last run's distance once, on the spawned tile that spans that
            // distance; zeroing prevDistance stops it from being moved again.
            if (milestoneMarker != null && prevDistance > 0 && newTilePosition.z < prevDistance
                && newTile.nextTerrainTile.position.z >= prevDistance)
            {
                // If last run reached 1200 and this tile spans 1150 to 1250, the marker goes to
                // z=1200 at this tile's start height.
                var pos = newTilePosition;
                pos.z = prevDistance;
                milestoneMarker.transform.position = pos;
                prevDistance = 0;
            }
            
            // Outside gameplay, with the selector up or during PLOW, the loop skips pickups and
            // also skips the reward conversion below.
            if (!GameManager.IsPlayingGame || GameManager.SingleUseSelectorObj.IsUp || powerUpType == PowerUp.Type.PLOW)
                continue;
            
			// spawn coins at coin trail transforms
			Transform[] coinTrails = newTile.coinTrailParents;
			if (coinTrails.Length > 0) {
				// GOLDRUSH fills every trail on the tile; otherwise a single random trail is
				// filled.
				if (powerUpType == PowerUp.Type.GOLDRUSH) {
                    SpawnAllCoinTrails(coinTrails, newTile);
				} else {
					// This random trail index is also passed to SpawnPowerUp, which looks for the
					// powerUpParent child named by that index.
					int random = UnityEngine.Random.Range (0, coinTrails.Length);
                    Transform coinTrail = coinTrails [random];
                    SpawnFromTrail(coinTrail, newTile);
                    // Power-ups are offered only when lead is off and no power-up is running.
                    if (!SingleUseManager.SingleUseItems[SingleUse.Type.LEAD].IsActive && powerUpType == PowerUp.Type.NONE)
                        SpawnPowerUp(newTile, random);
				}
			}
            // Marks the new tile as a reward tile and adds its coins, gems and a possible
            // single-use pickup.
            if (isRewardTile)
                ConvertToRewardTile(newTile, powerUpType, false);
        }
    }

    /// <summary>
    /// Blank tiles win when the selector is up, lead is on or has just ended, or the truck is on a
    /// reward tile. Otherwise the state chooses the pool. currTile must already be set, which
    /// UpdateCurrTile does earlier in Update.
    /// </summary>
    TerrainTile[] GetTiles()
    {
        var hasLead = SingleUseManager.SingleUseItems[SingleUse.Type.LEAD].IsActive;
        TerrainTile[] result;
        if (GameManager.SingleUseSelectorObj.IsUp || hasLead || leadWasActive || currTile.RewardType != PowerUp.Type.NONE)
        {
            result = tileSets[currTileSet].blank;
        }
        else
        {
            switch (GameManager.CurrFrameState)
            {
                case GameManager.GameState.TUTORIAL_PART_1:
                    result = tutorialOneTiles;
                    break;
                case GameManager.GameState.TUTORIAL_PART_2:
                    result = tutorialTwoTiles;
                    break;
                case GameManager.GameState.TUTORIAL_PART_3:
                    result = tutorialThreeTiles;
                    break;
                case GameManager.GameState.TUTORIAL_PART_4:
                    result = tutorialCompleteTiles;
                    break;
                case GameManager.GameState.GAME:
                    // A running power-up takes priority. Next, once yTileDistance has been
                    // exceeded, a y tile is used; otherwise a normal easy or hard tile.
                    if (GameManager.PowerUpManagerObj.CurrentPowerUp != PowerUp.Type.NONE)
                    {
                        result = GetPowerUpTiles(GameManager.PowerUpManagerObj.CurrentPowerUp);
                    }
                    else if ((truck.position.z - lastYTileZ) > yTileDistance)
                    {
                        result = tileSets[currTileSet].y;
                    }
                    else
                    {
                        result = GetGameTiles().normal;
                    }
                    break;
                default:
                    result = tileSets[currTileSet].blank;
                    break;
            }
        }
        // Recorded after choosing, so the pick right after lead ends still sees it as active.
        leadWasActive = hasLead;
        return result;
    }

    /// <summary>
    /// Rolls the intensity manager's hard-tile chance, truncated to an int, to choose between the
    /// hard and easy groups of the current set.
    /// </summary>
    GameTiles GetGameTiles()
    {
        GameTiles tiles;
        var hardTileChance = (int)GameManager.IntensityManagerObj.CurrHardTileChance;
        if (Utils.RandomChance(hardTileChance))
        {
            tiles = tileSets[currTileSet].gameHard;
        }
        else
        {
            tiles = tileSets[currTileSet].gameEasy;
        }
        return tiles;
    }

    /// <summary>
    /// The difficulty roll happens first, so power-up tiles also come in easy and hard versions.
    /// Unknown types fall back to normal.
    /// </summary>
    TerrainTile[] GetPowerUpTiles(PowerUp.Type type)
    {
        var gameTiles = GetGameTiles();
        switch (type)
        {
            case PowerUp.Type.GUTS:
                return gameTiles.gutsMode;
            case PowerUp.Type.GOLDRUSH:
                return gameTiles.goldrushMode;
            case PowerUp.Type.PLOW:
                return gameTiles.plowMode;
            default:
                return gameTiles.normal;
        }
    }

    /// <summary>
    /// Starts a reward at the truck's Z. The current tile gets coins and gems, and every tile ahead
    /// of the truck is converted too; only those tiles ahead can receive a single-use pickup.
    /// </summary>
    public void SpawnPowerUpRewardTiles(PowerUp.Type type)
    {
        lastPowerUpZ = truck.transform.position.z;
        spawnedSingleUseThisReward = false;
        ConvertToRewardTile(CurrTile, type, true);
        var tilesAhead = GetTilesAhead();
        foreach (var tileObj in tilesAhead)
        {
            ConvertToRewardTile(tileObj.GetComponent<TerrainTile>(), type, false);
        }
    }

    /// <summary>
    /// Tags the tile with the reward type, which blocks further game tiles through GetTiles. It
    /// refills all coin trails except under GOLDRUSH and puts a gem at every child of gemParent,
    /// since spawnGems forces gems.
    /// </summary>
    void ConvertToRewardTile(TerrainTile tile, PowerUp.Type type, bool isCurrentTile)
    {
        tile.RewardType = type;

        Transform[] coinTrails = tile.coinTrailParents;
        if (coinTrails.Length > 0 && type != PowerUp.Type.GOLDRUSH)
        {
            SpawnAllCoinTrails(coinTrails, tile);
        }
        Transform gemParent = tile.gemParent;
        SpawnFromTrail(gemParent, tile, true);

        if (isCurrentTile)
            return;

        // A single-use pickup needs three things: none already picked up, none placed during this
        // reward, and a successful roll of currSingleUseChance.
        if (SingleUseManager.SingleUsePickedUp == SingleUse.Type.NONE && !spawnedSingleUseThisReward && Utils.RandomChance(currSingleUseChance))
        {
            SpawnSingleUse(tile, type);
        }
    }

    /// <summary>
    /// The reward type decides the pickup: cash for GOLDRUSH, lead for GUTS, toolkit for PLOW. Each
    /// pooled object is added to the tile's list and given a ReferenceHelper pointing back to the
    /// tile.
    /// </summary>
    void SpawnSingleUse(TerrainTile tile, PowerUp.Type type)
    {
        var point = tile.singleUseSpawnPoint;
        // Returns before the flag is set, so a later tile ahead can still receive the pickup.
        if (point == null)
            return;
        var pos = point.position;
        if(type == PowerUp.Type.GOLDRUSH)
        {
            var newObj = pool.getCash(pos);
            tile.Cash.Add(newObj);
            var reference = newObj.GetComponent<ReferenceHelper>();
            reference.Reference = tile;
        }
        else if (type == PowerUp.Type.GUTS)
        {
            var newObj = pool.getLead(pos);
            tile.Lead.Add(newObj);
            var reference = newObj.GetComponent<ReferenceHelper>();
            reference.Reference = tile;
        }
        else if (type == PowerUp.Type.PLOW)
        {
            var newObj = pool.getToolKit(pos);
            tile.ToolKit.Add(newObj);
            var reference = newObj.GetComponent<ReferenceHelper>();
            reference.Reference = tile;
        }

        spawnedSingleUseThisReward = true;
    }

    /// <summary>
    /// Looks for the powerUpParent child whose name is the trail index; index 2 matches a child
    /// named "2". A random available type is placed there.
    /// </summary>
    void SpawnPowerUp(TerrainTile tile, int index)
    {
        var powerUpParent = tile.powerUpParent;
        if (powerUpParent == null || CanSkipSpawningPowerUps())
            return;
        
        var trans=tile.transform;
        int chance = GetChanceToSpawnPowerUp(trans.position);
        if (!Utils.RandomChance(chance))
            return;
        
        PowerUpManager manager = GameManager.PowerUpManagerObj;
        List<PowerUp.Type> types = manager.AvailableTypes;
        int numAvailable = types.Count;
        string indexStr = index.ToString();

        foreach (Transform child in powerUpParent)
        {
            if (child.name != indexStr)
                continue;

            PowerUp.Type type = types[UnityEngine.Random.Range(0, numAvailable)];
            Vector3 pos = child.position;

            if (type == PowerUp.Type.GOLDRUSH)
            {
                GameObject obj = pool.getGoldRush(pos);
                tile.GoldRush.Add(obj);
                var reference = obj.GetComponent<ReferenceHelper>();
                reference.Reference = tile;
            }
            else if (type == PowerUp.Type.GUTS)
            {
                GameObject obj = pool.getGuts(pos);
                tile.Guts.Add(obj);
                var reference = obj.GetComponent<ReferenceHelper>();
                reference.Reference = tile;
            }
            else if (type == PowerUp.Type.PLOW)
            {
                GameObject obj = pool.getPlow(pos);
                tile.Plow.Add(obj);
                var reference = obj.GetComponent<ReferenceHelper>();
                reference.Reference = tile;
            }
            // Only a successful spawn moves the gap origin; when no child name matches, the
            // distance keeps growing.
            lastPowerUpZ = pos.z;
            break;
        }
    }

    /// <summary>
    /// Power-ups are skipped when no types are available or the meter is still ticking.
    /// </summary>
    bool CanSkipSpawningPowerUps()
    {
        PowerUpManager manager = GameManager.PowerUpManagerObj;
        List<PowerUp.Type> types = manager.AvailableTypes;
        int numAvailable = types.Count;
        // no way to spawn powerups
        return numAvailable == 0 || manager.Meter.Ticking;
    }

    /// <summary>
    /// With a minimum of 200 and a maximum of 600, a distance of 150 gives 0, a distance of 700
    /// gives 100, and a distance of 400 gives CurrPowerUpChance.
    /// </summary>
    int GetChanceToSpawnPowerUp(Vector3 position)
    {
        IntensityManager manager = GameManager.IntensityManagerObj;
        float distance = position.z - lastPowerUpZ;
        if (distance < manager.CurrMinInterval)
            return 0;
        else if (distance >= manager.CurrMaxInterval)
            return 100;
        return (int)manager.CurrPowerUpChance;
    }

    /// <summary>
    /// Removes the tile's coins first, so refilling every trail does not stack duplicates.
    /// </summary>
    void SpawnAllCoinTrails(Transform[] coinTrails, TerrainTile parentObj)
    {
        parentObj.RemoveCoins();
        foreach (Transform trail in coinTrails)
        {
            SpawnFromTrail(trail, parentObj);
        }
    }

    /// <summary>
    /// Each child of the trail is a spawn point, and its tag chooses the pickup. Untagged points
    /// depend on the tutorial step, and in normal play they become coins, or gems under GREEDY.
    /// </summary>
    void SpawnFromTrail(Transform trail, TerrainTile tile, bool spawnGems = false)
    {
        if (trail == null)
            return;

        int delayCount = 0; // used to ensure there isn't a lot of wait time

        foreach (Transform coin in trail)
        {
            var pos = coin.position;
            GameObject newCoin;
            ReferenceHelper reference;
            if (spawnGems || coin.tag == "MoneyGem")
            {
                newCoin = pool.getGem(pos);
                reference = newCoin.GetComponent<ReferenceHelper>();
                reference.Reference = tile;
                tile.Gems.Add(newCoin);
            }
            else if (coin.tag == "MoneyLeft")
            {
                newCoin = pool.getLeftCoin(pos);
                reference = newCoin.GetComponent<ReferenceHelper>();
                reference.Reference = tile;
                tile.LeftCoins.Add(newCoin);
            }
            else if (coin.tag == "MoneyRight")
            {
                newCoin = pool.getRightCoin(pos);
                reference = newCoin.GetComponent<ReferenceHelper>();
                reference.Reference = tile;
                tile.RightCoins.Add(newCoin);
            }
            else if (coin.tag == "MoneyBoost")
            {
                newCoin = pool.getBoostCoin(pos);
                reference = newCoin.GetComponent<ReferenceHelper>();
                reference.Reference = tile;
                tile.BoostCoins.Add(newCoin);
            }
            else
            {
                switch (GameManager.CurrFrameState)
                {
                    case GameManager.GameState.TUTORIAL_PART_1:
                        newCoin = pool.getLeftCoin(pos);
                        reference = newCoin.GetComponent<ReferenceHelper>();
                        reference.Reference = tile;
                        tile.LeftCoins.Add(newCoin);
                        break;
                    case GameManager.GameState.TUTORIAL_PART_2:
                        newCoin = pool.getRightCoin(pos);
                        reference = newCoin.GetComponent<ReferenceHelper>();
                        reference.Reference = tile;
                        tile.RightCoins.Add(newCoin);
                        break;
                    case GameManager.GameState.TUTORIAL_PART_3:
                        newCoin = pool.getBoostCoin(pos);
                        reference = newCoin.GetComponent<ReferenceHelper>();
                        reference.Reference = tile;
                        tile.BoostCoins.Add(newCoin);
                        break;
                    default:
                        if (AttachmentManager.CurrAttachment == Attachment.Type.GREEDY && Utils.RandomChance(chanceToSpawnGem))
                        {
                            newCoin = pool.getGem(pos);
                            reference = newCoin.GetComponent<ReferenceHelper>();
                            reference.Reference = tile;
                            tile.Gems.Add(newCoin);
                        }
                        else
                        {
                            newCoin = pool.getCoin(pos);
                            reference = newCoin.GetComponent<ReferenceHelper>();
                            reference.Reference = tile;
                            tile.Coins.Add(newCoin);
                        }
                        break;
                }
            }
            // have coins wait before animating, but not too long
            AnimationManager anim = newCoin.GetComponent<AnimationManager>();
            if (anim != null)
            {
                anim.Play(delayCount * coinAnimationDelay);
            }
            // The delay index cycles from 0 to 10, so the twelfth coin restarts at zero and no
            // wait exceeds 10 times coinAnimationDelay.
            delayCount++;
            if (delayCount > 10)
                delayCount = 0;
        }
	}

    /// <summary>
    /// Refills the coin trails of every queued tile, including the tiles behind and under the
    /// truck.
    /// </summary>
    public void TurnOnAllCoinTrails()
    {
        foreach (var tileObj in tileQueue)
        {
            var tile = tileObj.GetComponent<TerrainTile>();
            var coinTrails = tile.coinTrailParents;
            SpawnAllCoinTrails(coinTrails, tile);
        }
    }

    /// <summary>
    /// True only when the whole tile lies before the truck. A tile from 80 to 100, with the truck
    /// at 100, counts as behind.
    /// </summary>
    bool IsBehindTruck(TerrainTile tile)
    {
        return tile.transform.position.z < truck.position.z
            && tile.nextTerrainTile.position.z <= truck.position.z;
    }

    /// <summary>
    /// The span is half-open, so a tile from 80 to 100 doesn't hold a truck at 100 but a tile from
    /// 100 to 120 does.
    /// </summary>
    bool IsUnderTruck(TerrainTile tile)
    {
        return tile.transform.position.z <= truck.position.z
            && tile.nextTerrainTile.position.z > truck.position.z;
    }

    /// <summary>
    /// Moves the chain end back to the current tile and returns every tile ahead of the truck to
    /// the spawner. The tiles kept stay in order, so Peek still returns the oldest.
    /// </summary>
    public void ClearTilesAhead()
    {
        lastSpawnedTile = CurrTile;
        var newList = new Queue<GameObject>();
        foreach (var tileObj in tileQueue)
        {
            var tile = tileObj.GetComponent<TerrainTile>();
            if (IsBehindTruck(tile) || IsUnderTruck(tile))
            {
                newList.Enqueue(tileObj);
                continue;
            }
            spawner.Reset(tileObj.GetComponent<TerrainTile>());
        }
        tileQueue.Clear();
        tileQueue = newList;
    }

    /// <summary>
    /// Returns a new queue of the tiles ahead of the truck and leaves tileQueue untouched.
    /// </summary>
    Queue<GameObject> GetTilesAhead()
    {
        var newList = new Queue<GameObject>();
        foreach (var tileObj in tileQueue)
        {
            var tile = tileObj.GetComponent<TerrainTile>();
            if (!IsBehindTruck(tile) && !IsUnderTruck(tile))
            {
                newList.Enqueue(tileObj);
            }
        }
        return newList;
    }

    /// <summary>
    /// The PREPARED attachment uses its own fog density; every other attachment uses the default.
    /// </summary>
    public void UpdateFogDensity()
    {
        if (AttachmentManager.CurrAttachment == Attachment.Type.PREPARED)
        {
            RenderSettings.fogDensity = preparedFogDensity;
        }
        else
        {
            RenderSettings.fogDensity = defaultFogDensity;
        }
    }

    /// <summary>
    /// Raises the chance by one step, capped, and saves it. With a step of 5 and a maximum of 20, a
    /// chance of 15 goes to 20, and 20 stays 20.
    /// </summary>
    public void IncrementSingleUseChance()
    {
        currSingleUseChance += singleUseChanceStep;
        if (currSingleUseChance > maxSingleUseChance)
            currSingleUseChance = maxSingleUseChance;
        StatsManager.Instance.SaveInt("SingleUseChance", currSingleUseChance);
    }

    /// <summary>
    /// Stores 0, which Start turns back into one step on the next load.
    /// </summary>
    public void ResetSingleUseChance()
    {
        currSingleUseChance = 0;
        StatsManager.Instance.SaveInt("SingleUseChance", currSingleUseChance);
    }

    /// <summary>
    /// Only rigidbodies under queued tiles are put to sleep, so physics elsewhere keeps running.
    /// </summary>
    void PausePhysics()
    {
        foreach (var tileObj in tileQueue)
        {
            var rigidbodies = tileObj.GetComponentsInChildren<Rigidbody>();
            foreach (var rb in rigidbodies) {
                rb.Sleep();
            }
        }
    }

    void ResumePhysics()
    {
        foreach (var tileObj in tileQueue)
        {
            var rigidbodies = tileObj.GetComponentsInChildren<Rigidbody>();
            foreach (var rb in rigidbodies) {
                rb.WakeUp();
            }
        }
    }

    /// <summary>
    /// Unassigned mode arrays start empty, so picking them spawns nothing rather than failing.
    /// </summary>
    [Serializable]
	public class GameTiles
    {
        public TerrainTile[] normal;
        public TerrainTile[] gutsMode;
        public TerrainTile[] goldrushMode;
        public TerrainTile[] plowMode;

		public GameTiles()
        {
            normal = new TerrainTile[0];
            gutsMode = new TerrainTile[0];
            goldrushMode = new TerrainTile[0];
            plowMode = new TerrainTile[0];
        }
    }

    /// <summary>
    /// One selectable tile theme: blank tiles for quiet stretches, easy and hard game groups, and y
    /// tiles, which are used after yTileDistance.
    /// </summary>
    [Serializable]
    public class TerrainTileSet
    {
        public TerrainTile[] blank;
        public GameTiles gameEasy;
        public GameTiles gameHard;
        public TerrainTile[] y;

        public TerrainTileSet()
        {
            blank = new TerrainTile[0];
            y = new TerrainTile[0];
            gameEasy = new GameTiles();
            gameHard = new GameTiles();
        }
    }
}
