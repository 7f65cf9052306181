/*
 * Builds the tile pools the terrain draws from and exposes them through the public properties.
 * With shouldUsePrefab set, it clones every assigned prefab into a disabled child of this object,
 * padding some pools to at least five instances. Without it, the assigned arrays are used as they
 * are. The properties stay null until Awake has run. Move and Reset bracket a tile's time in use:
 * Move places and activates a tile, and Reset restores its position, returns each attached pickup
 * object to the terrain manager's pool and deactivates it again.
 */
using UnityEngine;

public class TileSpawner : MonoBehaviour
{
	/// <summary>
	/// Source prefabs for the tutorial pools. When cloning, index 0 of each array also serves as
	/// the filler prefab if fewer than five are assigned.
	/// </summary>
	public TerrainTile[] tutorialOneTilesPrefab;
	public TerrainTile[] tutorialTwoTilesPrefab;
	public TerrainTile[] tutorialThreeTilesPrefab;
	public TerrainTile[] tutorialCompleteTilesPrefab;
	/// <summary>
	/// Source tile sets. Each set carries blank and y arrays plus easy and hard groups, and each
	/// group has goldrush, plow, guts and normal arrays.
	/// </summary>
	public TerrainManager.TerrainTileSet[] tileSetsPrefab;
	/// <summary>
	/// Chooses in Awake between cloning the prefab arrays into pooled instances (true) and handing
	/// the assigned arrays straight to the properties (false).
	/// </summary>
	public bool shouldUsePrefab = false;
	
	/// <summary>
	/// Backing arrays for the properties. When cloning they hold scene instances parented to this
	/// object; otherwise they are the same arrays assigned in the inspector.
	/// </summary>
	private TerrainTile[] tOneTiles;
	private TerrainTile[] tTwoTiles;
	private TerrainTile[] tThreeTiles;
	private TerrainTile[] tCompleteTiles;
	private TerrainManager.TerrainTileSet[] sets;

    public TerrainTile[] tutorialOneTiles{ get { return tOneTiles; } set { tOneTiles = value; } }
    public TerrainTile[] tutorialTwoTiles{ get { return tTwoTiles; } set { tTwoTiles = value; } }
    public TerrainTile[] tutorialThreeTiles{ get { return tThreeTiles; } set { tThreeTiles = value; } }
    public TerrainTile[] tutorialCompleteTiles{ get { return tCompleteTiles; } set { tCompleteTiles = value; } }
    public TerrainManager.TerrainTileSet[] tileSets{ get { return sets; } set { sets = value; } }

	void Awake()
	{
		if(shouldUsePrefab)
		{
			int tutorialOneCount;
			int tutorialTwoCount;
			int tutorialThreeCount;
			int tutorialCompleteCount;
			
			// Each tutorial pool gets at least five slots: with three prefabs the count is Max(5,
			// 3) = 5, and with eight it stays 8.
			tutorialOneCount = Mathf.Max( 5, tutorialOneTilesPrefab.Length );
			tutorialTwoCount = Mathf.Max( 5, tutorialTwoTilesPrefab.Length );
			tutorialThreeCount = Mathf.Max( 5, tutorialThreeTilesPrefab.Length );
			tutorialCompleteCount = Mathf.Max( 5, tutorialCompleteTilesPrefab.Length );
			
			tutorialOneTiles = new TerrainTile[tutorialOneCount];
			tutorialTwoTiles = new TerrainTile[tutorialTwoCount];
			tutorialThreeTiles = new TerrainTile[tutorialThreeCount];
			tutorialCompleteTiles = new TerrainTile[tutorialCompleteCount];
			// One output set per prefab set, at the same index, so a tile set index means the same
			// set in both arrays.
			tileSets = new TerrainManager.TerrainTileSet[ tileSetsPrefab.Length ];
			
			for(int x = 0; x < tileSetsPrefab.Length; x++)
			{
				// A new set object per index, so filling instances does not write into the prefab
				// set data.
				tileSets[x] = new TerrainManager.TerrainTileSet();
				// Blank tiles keep the same five-slot floor as the tutorial pools, while y tiles
				// get exactly one slot per prefab.
				int blankCount = Mathf.Max(5, tileSetsPrefab[x].blank.Length );
				tileSets[x].blank = new TerrainTile[ blankCount ];
				tileSets[x].y = new TerrainTile[ tileSetsPrefab[x].y.Length ];
				
				tileSets[x].gameEasy.goldrushMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.goldrushMode.Length ];
				tileSets[x].gameEasy.plowMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.plowMode.Length ];
				tileSets[x].gameEasy.gutsMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.gutsMode.Length ];
				tileSets[x].gameEasy.normal = new TerrainTile[ tileSetsPrefab[x].gameEasy.normal.Length ];
				
				tileSets[x].gameHard.goldrushMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.goldrushMode.Length ];
				tileSets[x].gameHard.plowMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.plowMode.Length ];
				tileSets[x].gameHard.gutsMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.gutsMode.Length ];
				tileSets[x].gameHard.normal = new TerrainTile[ tileSetsPrefab[x].gameEasy.normal.Length ];
				
			}
			
			// Slots past the assigned prefabs are filled with further clones of prefab 0: with
			// three prefabs and five slots, slots 3 and 4 are copies of prefab 0.
			for(int i = 0; i < tutorialOneCount; i++)
			{
				if(i < tutorialOneTilesPrefab.Length)
				{
					// Every clone starts at the spawner's position with no rotation, and Move
					// later gives it its real place.
					GameObject go = Instantiate( tutorialOneTilesPrefab[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tutorialOneTiles[i] = go.GetComponent< TerrainTile >();
				} else
				{
					GameObject go = Instantiate( tutorialOneTilesPrefab[0].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tutorialOneTiles[i] = go.GetComponent< TerrainTile >();
				}
				// Parenting keeps the pool under the spawner in the hierarchy, and deactivating
				// hides the clone until Move enables it.
				tutorialOneTiles[i].transform.parent = transform;
				tutorialOneTiles[i].gameObject.SetActiveRecursively(false);
			}
			
			// Same slot count and prefab 0 fallback as the first tutorial pool.
			for(int i = 0; i < tutorialTwoCount; i++)
			{
				if(i <  tutorialTwoTilesPrefab.Length)
				{
					GameObject go = Instantiate( tutorialTwoTilesPrefab[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tutorialTwoTiles[i] = go.GetComponent< TerrainTile >();
				} else
				{
					GameObject go = Instantiate( tutorialTwoTilesPrefab[0].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tutorialTwoTiles[i] = go.GetComponent< TerrainTile >();
				}
				tutorialTwoTiles[i].transform.parent = transform;
				tutorialTwoTiles[i].gameObject.SetActiveRecursively(false);
			}
			
			// Same slot count and prefab 0 fallback as the first tutorial pool.
			for(int i = 0; i < tutorialThreeCount; i++)
			{
				if(i < tutorialThreeTilesPrefab.Length)
				{
					GameObject go = Instantiate( tutorialThreeTilesPrefab[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tutorialThreeTiles[i] = go.GetComponent< TerrainTile >();
				} else 
				{
					GameObject go = Instantiate( tutorialThreeTilesPrefab[0].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tutorialThreeTiles[i] = go.GetComponent< TerrainTile >();
				}
				tutorialThreeTiles[i].transform.parent = transform;
				tutorialThreeTiles[i].gameObject.SetActiveRecursively(false);
			}
			
			// Same slot count and prefab 0 fallback as the first tutorial pool.
			for(int i = 0; i < tutorialCompleteCount; i++)
			{
				if(i < tutorialCompleteTilesPrefab.Length)
				{
					GameObject go = Instantiate( tutorialCompleteTilesPrefab[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tutorialCompleteTiles[i] = go.GetComponent< TerrainTile >();
				} else 
				{
					GameObject go = Instantiate( tutorialCompleteTilesPrefab[0].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tutorialCompleteTiles[i] = go.GetComponent< TerrainTile >();
				}
				tutorialCompleteTiles[i].transform.parent = transform;
				tutorialCompleteTiles[i].gameObject.SetActiveRecursively(false);
			}
			
			for(int x = 0; x < tileSetsPrefab.Length; x++)
			{
				// Recomputed with the same formula as the allocation above, so the loop fills
				// exactly the slots that array holds.
				int blankCount = Mathf.Max(5, tileSetsPrefab[x].blank.Length );
				for(int i = 0; i < blankCount; i++)
				{
					if(i < tileSetsPrefab[x].blank.Length)
					{
						GameObject go = Instantiate( tileSetsPrefab[x].blank[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
						tileSets[x].blank[i] = go.GetComponent< TerrainTile >();
					} else 
					{
						GameObject go = Instantiate( tileSetsPrefab[x].blank[0].gameObject, transform.position, Quaternion.identity ) as GameObject;
						tileSets[x].blank[i] = go.GetComponent< TerrainTile >();
					}
					tileSets[x].blank[i].transform.parent = transform;
					tileSets[x].blank[i].gameObject.SetActiveRecursively(false);
				}
				
				// Y tiles are cloned one per prefab entry in order, with no padding and no
				// fallback.
				for(int i = 0; i < tileSetsPrefab[x].y.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].y[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].y[i] = go.GetComponent< TerrainTile >();
					tileSets[x].y[i].transform.parent = transform;
					tileSets[x].y[i].gameObject.SetActiveRecursively(false);
				}
				
				// easy now
				tileSets[x].gameEasy = new TerrainManager.GameTiles();
				// The easy group is a new GameTiles here, and these arrays, sized from the
				// prefab's easy lengths, are the ones the loops below fill.
				tileSets[x].gameEasy.goldrushMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.goldrushMode.Length ];
				tileSets[x].gameEasy.plowMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.plowMode.Length ];
				tileSets[x].gameEasy.gutsMode = new TerrainTile[ tileSetsPrefab[x].gameEasy.gutsMode.Length ];
				tileSets[x].gameEasy.normal = new TerrainTile[ tileSetsPrefab[x].gameEasy.normal.Length ];
				
				// Each mode array gets one clone per prefab entry, in prefab order, with no
				// minimum count, so an empty prefab array leaves an empty pool.
				for(int i = 0; i < tileSetsPrefab[x].gameEasy.goldrushMode.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].gameEasy.goldrushMode[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].gameEasy.goldrushMode[i] = go.GetComponent< TerrainTile >();
					tileSets[x].gameEasy.goldrushMode[i].transform.parent = transform;
					tileSets[x].gameEasy.goldrushMode[i].gameObject.SetActiveRecursively(false);
				}
				for(int i = 0; i < tileSetsPrefab[x].gameEasy.gutsMode.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].gameEasy.gutsMode[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].gameEasy.gutsMode[i] = go.GetComponent< TerrainTile >();
					tileSets[x].gameEasy.gutsMode[i].transform.parent = transform;
					tileSets[x].gameEasy.gutsMode[i].gameObject.SetActiveRecursively(false);
				}
				for(int i = 0; i < tileSetsPrefab[x].gameEasy.plowMode.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].gameEasy.plowMode[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].gameEasy.plowMode[i] = go.GetComponent< TerrainTile >();
					tileSets[x].gameEasy.plowMode[i].transform.parent = transform;
					tileSets[x].gameEasy.plowMode[i].gameObject.SetActiveRecursively(false);
				}
				for(int i = 0; i < tileSetsPrefab[x].gameEasy.normal.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].gameEasy.normal[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].gameEasy.normal[i] = go.GetComponent< TerrainTile >();
					tileSets[x].gameEasy.normal[i].transform.parent = transform;
					tileSets[x].gameEasy.normal[i].gameObject.SetActiveRecursively(false);
				}
				
				// hard now
				tileSets[x].gameHard = new TerrainManager.GameTiles();
				// The hard group is sized from the prefab's own hard arrays and filled by the same
				// per-mode loops as the easy group.
				tileSets[x].gameHard.goldrushMode = new TerrainTile[ tileSetsPrefab[x].gameHard.goldrushMode.Length ];
				tileSets[x].gameHard.plowMode = new TerrainTile[ tileSetsPrefab[x].gameHard.plowMode.Length ];
				tileSets[x].gameHard.gutsMode = new TerrainTile[ tileSetsPrefab[x].gameHard.gutsMode.Length ];
				tileSets[x].gameHard.normal = new TerrainTile[ tileSetsPrefab[x].gameHard.normal.Length ];
				
				for(int i = 0; i < tileSetsPrefab[x].gameHard.goldrushMode.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].gameHard.goldrushMode[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].gameHard.goldrushMode[i] = go.GetComponent< TerrainTile >();
					tileSets[x].gameHard.goldrushMode[i].transform.parent = transform;
					tileSets[x].gameHard.goldrushMode[i].gameObject.SetActiveRecursively(false);
				}
				for(int i = 0; i < tileSetsPrefab[x].gameHard.gutsMode.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].gameHard.gutsMode[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].gameHard.gutsMode[i] = go.GetComponent< TerrainTile >();
					tileSets[x].gameHard.gutsMode[i].transform.parent = transform;
					tileSets[x].gameHard.gutsMode[i].gameObject.SetActiveRecursively(false);
				}
				for(int i = 0; i < tileSetsPrefab[x].gameHard.plowMode.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].gameHard.plowMode[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].gameHard.plowMode[i] = go.GetComponent< TerrainTile >();
					tileSets[x].gameHard.plowMode[i].transform.parent = transform;
					tileSets[x].gameHard.plowMode[i].gameObject.SetActiveRecursively(false);
				}
				for(int i = 0; i < tileSetsPrefab[x].gameHard.normal.Length; i++)
				{
					GameObject go = Instantiate( tileSetsPrefab[x].gameHard.normal[i].gameObject, transform.position, Quaternion.identity ) as GameObject;
					tileSets[x].gameHard.normal[i] = go.GetComponent< TerrainTile >();
					tileSets[x].gameHard.normal[i].transform.parent = transform;
					tileSets[x].gameHard.normal[i].gameObject.SetActiveRecursively(false);
				}
			}
			
		} else
		{
			// Without cloning, the properties hold the inspector arrays themselves, so Move and
			// Reset act directly on whatever objects those arrays reference.
			tutorialOneTiles = tutorialOneTilesPrefab;
			tutorialTwoTiles = tutorialTwoTilesPrefab;
			tutorialThreeTiles = tutorialThreeTilesPrefab;
			tutorialCompleteTiles = tutorialCompleteTilesPrefab;
			tileSets = tileSetsPrefab;
		}
		
		// Logs a page string built from the display's current resolution, for example
		// "&AppStart=1280_720".
		GoogleAnalyticsHelper.LogPage("&AppStart=" +Screen.currentResolution.width+ "_" + Screen.currentResolution.height);
		// Screens shorter than 640 pixels are switched to a 640-pixel-high windowed resolution
		// with the width scaled by the aspect ratio. For example, 960x480 gives scale 2 and
		// 1280x640, and 800x600 gives 853.33, truncated to 853.
		if(Screen.height < 640)
		{
			float scale = (float)Screen.width/Screen.height;
			Screen.SetResolution( (int)(640*scale), 640, false); 
		}
		
	}
	
	/// <summary>
	/// Takes a pooled tile into use: it sets the world position first and then activates the tile
	/// and all its children.
	/// </summary>
	public void Move( TerrainTile tile, Vector3 position )
	{
		tile.transform.position = position;
		tile.gameObject.SetActiveRecursively(true);
		
	}
	
	/// <summary>
	/// Returns a tile to its idle pooled state. It puts the tile back at its own reset position,
	/// releases every pickup list through the terrain manager's pool and then deactivates it.
	/// </summary>
	public void Reset( TerrainTile tile )
	{
		tile.ResetPosition();
		// Each list is drained from its last element. The object is first passed to the matching
		// pool removal call and then dropped from the list, and the loop ends when the count
		// reaches zero, so an empty list is skipped.
		while(tile.Coins.Count > 0)
		{
			GameObject go = tile.Coins[ tile.Coins.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeCoinFromTile( go );
			tile.Coins.RemoveAt( tile.Coins.Count - 1 );
		}
		while(tile.LeftCoins.Count > 0)
		{
			GameObject go = tile.LeftCoins[ tile.LeftCoins.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeLeftCoinFromTile( go );
			tile.LeftCoins.RemoveAt( tile.LeftCoins.Count - 1 );
		}
		while(tile.RightCoins.Count > 0)
		{
			GameObject go = tile.RightCoins[ tile.RightCoins.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeRightCoinFromTile( go );
			tile.RightCoins.RemoveAt( tile.RightCoins.Count - 1 );
		}
		while(tile.BoostCoins.Count > 0)
		{
			GameObject go = tile.BoostCoins[ tile.BoostCoins.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeBoostCoinFromTile( go );
			tile.BoostCoins.RemoveAt( tile.BoostCoins.Count - 1 );
		}
		while(tile.Gems.Count > 0)
		{
			GameObject go = tile.Gems[ tile.Gems.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeGemFromTile( go );
			tile.Gems.RemoveAt( tile.Gems.Count - 1 );
		}
		while(tile.Plow.Count > 0)
		{
			GameObject go = tile.Plow[ tile.Plow.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removePlowFromTile( go );
			tile.Plow.RemoveAt( tile.Plow.Count - 1 );
		}
		while(tile.Guts.Count > 0)
		{
			GameObject go = tile.Guts[ tile.Guts.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeGutsFromTile( go );
			tile.Guts.RemoveAt( tile.Guts.Count - 1 );
		}
		while(tile.GoldRush.Count > 0)
		{
			GameObject go = tile.GoldRush[ tile.GoldRush.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeGoldRushFromTile( go );
			tile.GoldRush.RemoveAt( tile.GoldRush.Count - 1 );
		}
		while(tile.Cash.Count > 0)
		{
			GameObject go = tile.Cash[ tile.Cash.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeCashFromTile( go );
			tile.Cash.RemoveAt( tile.Cash.Count - 1 );
		}
		while(tile.Lead.Count > 0)
		{
			GameObject go = tile.Lead[ tile.Lead.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeLeadFromTile( go );
			tile.Lead.RemoveAt( tile.Lead.Count - 1 );
		}
		while(tile.ToolKit.Count > 0)
		{
			GameObject go = tile.ToolKit[ tile.ToolKit.Count - 1 ];
			GameManager.TerrainManagerObj.pool.removeToolKitFromTile( go );
			tile.ToolKit.RemoveAt( tile.ToolKit.Count - 1 );
		}
		// Deactivation comes after every pickup has been released, which leaves the tile hidden
		// until the next Move.
		tile.gameObject.SetActiveRecursively(false);
	}
}
