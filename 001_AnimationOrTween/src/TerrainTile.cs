// A road tile: where the next tile starts, the truck's bounds on it, its spawn points and the pickups placed on it.
using UnityEngine;
using System.Collections.Generic;

public class TerrainTile : MonoBehaviour
{
    public Transform nextTerrainTile;
    public Transform[] coinTrailParents = new Transform[0];
    public Transform gemParent;
    public Transform powerUpParent;
    public Transform singleUseSpawnPoint;
    public float truckMinX;
    public float truckMaxX;
    public Transform[] truckSpawnPoints = new Transform[0];

    private PowerUp.Type rewardType = PowerUp.Type.NONE;
    private Transform[] parts;
    private Vector3[] partPositions;
    private Quaternion[] partRotations;

    private List<GameObject> coins = new List<GameObject>();
    private List<GameObject> leftCoins = new List<GameObject>();
    private List<GameObject> rightCoins = new List<GameObject>();
    private List<GameObject> boostCoins = new List<GameObject>();
    private List<GameObject> gems = new List<GameObject>();
    private List<GameObject> plow = new List<GameObject>();
    private List<GameObject> guts = new List<GameObject>();
    private List<GameObject> goldRush = new List<GameObject>();
    private List<GameObject> cash = new List<GameObject>();
    private List<GameObject> lead = new List<GameObject>();
    private List<GameObject> toolKit = new List<GameObject>();

    public PowerUp.Type RewardType { get { return rewardType; } set { rewardType = value; } }

    public List<GameObject> Coins { get { return coins; } }
    public List<GameObject> LeftCoins { get { return leftCoins; } }
    public List<GameObject> RightCoins { get { return rightCoins; } }
    public List<GameObject> BoostCoins { get { return boostCoins; } }
    public List<GameObject> Gems { get { return gems; } }
    public List<GameObject> Plow { get { return plow; } }
    public List<GameObject> Guts { get { return guts; } }
    public List<GameObject> GoldRush { get { return goldRush; } }
    public List<GameObject> Cash { get { return cash; } }
    public List<GameObject> Lead { get { return lead; } }
    public List<GameObject> ToolKit { get { return toolKit; } }

    void Start()
    {
        // Start runs once the tile is first placed, before the truck reaches it, so this is how
        // the tile was built.
        parts = GetComponentsInChildren<Transform>();
        partPositions = new Vector3[parts.Length];
        partRotations = new Quaternion[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            partPositions[i] = parts[i].localPosition;
            partRotations[i] = parts[i].localRotation;
        }
    }

    /// <summary>
    /// Puts back what a run moved on the tile and clears its reward, so a recycled tile comes back
    /// plain. The tile itself is placed again by TileSpawner.Move.
    /// </summary>
    public void ResetPosition()
    {
        rewardType = PowerUp.Type.NONE;
        if (parts == null)
            return;
        for (int i = 0; i < parts.Length; i++)
        {
            if (parts[i] == transform)
                continue;
            parts[i].localPosition = partPositions[i];
            parts[i].localRotation = partRotations[i];
        }
    }

    /// <summary>
    /// Hands the coins and gems of the tile's trails back to the pool before the trails are spawned
    /// again.
    /// </summary>
    public void RemoveCoins()
    {
        PoolManager pool = GameManager.TerrainManagerObj.pool;
        foreach (GameObject go in coins)
            pool.removeCoinFromTile(go);
        coins.Clear();
        foreach (GameObject go in leftCoins)
            pool.removeLeftCoinFromTile(go);
        leftCoins.Clear();
        foreach (GameObject go in rightCoins)
            pool.removeRightCoinFromTile(go);
        rightCoins.Clear();
        foreach (GameObject go in boostCoins)
            pool.removeBoostCoinFromTile(go);
        boostCoins.Clear();
        foreach (GameObject go in gems)
            pool.removeGemFromTile(go);
        gems.Clear();
    }
}
