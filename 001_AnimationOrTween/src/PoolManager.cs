/*
 * Keeps ready-made, inactive copies of pickups and explosion effects so gameplay can show and hide
 * them without creating objects each time. Awake fills one list per prefab. Every copy is parented
 * under this object, parked at its position and deactivated. Start then publishes the manager as
 * GameManager.PoolManagerObj. Each get method pops the last copy from its list, or instantiates a
 * new one when the list is empty, then moves and activates it. The matching remove methods
 * deactivate the copy, park it back here and push it onto the same list. Explosions instead use a
 * fixed ring of maxExplosions copies per kind that never leave their list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	/// <summary>
	/// Awake instantiates every one of these fourteen prefabs, so all must be assigned before the
	/// component wakes.
	/// </summary>
	public GameObject coinPrefab;
	public GameObject coinLeftPrefab;
	public GameObject coinRightPrefab;
	public GameObject coinBoostPrefab;
	public GameObject gemPrefab;
	public GameObject plowPrefab;
	public GameObject moneyPrefab;
	public GameObject gutsPrefab;
	public GameObject luckyPrefab;
	public GameObject toolKitPrefab;
	public GameObject doublePrefab;
	public GameObject gemExplosionPrefab;
	public GameObject treeExplosionPrefab;
	public GameObject rockExplosionPrefab;
	
	/// <summary>
	/// Free lists: each holds only inactive copies waiting to be handed out. A copy in use is out
	/// of its list until a remove method pushes it back. The money, double and lucky lists back
	/// getGoldRush, getCash and getLead respectively.
	/// </summary>
	private List<GameObject> coinPool = new List<GameObject>();
	private List<GameObject> coinLeftPool = new List<GameObject>();
	private List<GameObject> coinRightPool = new List<GameObject>();
	private List<GameObject> coinBoostPool = new List<GameObject>();
	private List<GameObject> gemPool = new List<GameObject>();
	private List<GameObject> plowPool = new List<GameObject>();
	private List<GameObject> moneyPool = new List<GameObject>();
	private List<GameObject> gutsPool = new List<GameObject>();
	private List<GameObject> luckyPool = new List<GameObject>();
	private List<GameObject> toolKitPool = new List<GameObject>();
	private List<GameObject> doublePool = new List<GameObject>();
	/// <summary>
	/// The explosion lists work differently: their copies stay in the list for good and are picked
	/// by index rather than removed.
	/// </summary>
	private List<GameObject> gemExplosionPool = new List<GameObject>();
	private List<GameObject> treeExplosionPool = new List<GameObject>();
	private List<GameObject> rockExplosionPool = new List<GameObject>();
	
	/// <summary>
	/// Set in the Inspector. Awake reads it as the number of copies per explosion kind, and the
	/// Activate methods read it as the point where the ring index wraps back to zero.
	/// </summary>
	public int maxExplosions;
	/// <summary>
	/// Ring positions of the next explosion copy to reuse, one per kind. Each starts at 0 and stays
	/// within 0 to maxExplosions-1.
	/// </summary>
	private int nextGemExplosion;
	private int nextTreeExplosion;
	private int nextRockExplosion;
		
	/// <summary>
	/// Runs before Start, so every pool is filled before the manager is published to GameManager.
	/// Starting sizes are 1000 plain coins; 150 each of left, right and boost coins and gems;
	/// maxExplosions of each explosion; and 2 of each special. Each copy is created at this
	/// object's position, parented here to keep the hierarchy grouped, and deactivated so it stays
	/// hidden until handed out.
	/// </summary>
	void Awake()
	{
		for(int i=0; i<1000; i++)
		{
                // tile oriented
                GameObject gameObject = Instantiate(coinPrefab, transform.position, Quaternion.identity) as GameObject;
                gameObject.transform.parent = transform;
                gameObject.SetActiveRecursively(false);
                coinPool.Add(gameObject);
		}
		
		// Each pass creates one copy of each of the four prefabs, so the four lists grow in step
		// to 150 each.
		for(int i=0; i<150; i++)
		{
			
			GameObject gameObject;
			
			gameObject = Instantiate(coinLeftPrefab, transform.position, Quaternion.identity) as GameObject;
            gameObject.transform.parent = transform;
			gameObject.SetActiveRecursively(false);
			coinLeftPool.Add(gameObject);
			
			gameObject = Instantiate(coinRightPrefab, transform.position, Quaternion.identity) as GameObject;
			gameObject.transform.parent = transform;
			gameObject.SetActiveRecursively(false);
			coinRightPool.Add(gameObject);
			
			gameObject = Instantiate(coinBoostPrefab, transform.position, Quaternion.identity) as GameObject;
			gameObject.transform.parent = transform;
			gameObject.SetActiveRecursively(false);
			coinBoostPool.Add(gameObject);
			
			gameObject = Instantiate(gemPrefab, transform.position, Quaternion.identity) as GameObject;
			gameObject.transform.parent = transform;
			gameObject.SetActiveRecursively(false);
			gemPool.Add(gameObject);
		}
		
		// A zero or negative maxExplosions skips this loop and leaves the three explosion lists
		// empty.
		for(int i=0; i<maxExplosions; i++)
		{
			GameObject gameObject;
			
			// Instantiate the explosion prefabs		
			gameObject = Instantiate(gemExplosionPrefab, transform.position, Quaternion.identity) as GameObject;
			gameObject.transform.parent = transform;
			gameObject.SetActiveRecursively(false);
			gemExplosionPool.Add(gameObject);
			
			gameObject = Instantiate(treeExplosionPrefab, transform.position, Quaternion.identity) as GameObject;
			gameObject.transform.parent = transform;
			gameObject.SetActiveRecursively(false);
			treeExplosionPool.Add(gameObject);
			
			gameObject = Instantiate(rockExplosionPrefab, transform.position, Quaternion.identity) as GameObject;
			gameObject.transform.parent = transform;
			gameObject.SetActiveRecursively(false);
			rockExplosionPool.Add(gameObject);
		}
		
		// SPECIALS (max of 2 randomly spawned)
		for(int i=0; i<2; i++)
		{
			GameObject gameObject;
			
			// These lists only start at 2; the get methods still instantiate more on demand when a
			// list is empty.
			gameObject = Instantiate(plowPrefab, transform.position, Quaternion.identity) as GameObject;
            gameObject.transform.parent = transform;
            gameObject.SetActiveRecursively(false);
			plowPool.Add(gameObject);
			
			gameObject = Instantiate(moneyPrefab, transform.position, Quaternion.identity) as GameObject;
            gameObject.transform.parent = transform;
            gameObject.SetActiveRecursively(false);
			moneyPool.Add(gameObject);
			
			gameObject = Instantiate(gutsPrefab, transform.position, Quaternion.identity) as GameObject;
            gameObject.transform.parent = transform;
            gameObject.SetActiveRecursively(false);
			gutsPool.Add(gameObject);
			
			gameObject = Instantiate(luckyPrefab, transform.position, Quaternion.identity) as GameObject;
            gameObject.transform.parent = transform;
            gameObject.SetActiveRecursively(false);
			luckyPool.Add(gameObject);
			
			gameObject = Instantiate(toolKitPrefab, transform.position, Quaternion.identity) as GameObject;
            gameObject.transform.parent = transform;
            gameObject.SetActiveRecursively(false);
			toolKitPool.Add(gameObject);
			
			gameObject = Instantiate(doublePrefab, transform.position, Quaternion.identity) as GameObject;
            gameObject.transform.parent = transform;
            gameObject.SetActiveRecursively(false);
			doublePool.Add(gameObject);
		}
	}
	
	/// <summary>
	/// Registration waits for Start so that every pool built in Awake is already filled when
	/// GameManager hands this manager out.
	/// </summary>
	void Start()
	{
		GameManager.PoolManagerObj = this;
	}
	
	// COIN
	public GameObject getCoin(Vector3 position)
	{
		// Takes the last element so RemoveAt shifts nothing. When all pre-built coins are out, a
		// new one is instantiated and parented here. It joins the pool only when returned through
		// a remove method, so the pool can grow past its starting 1000.
		GameObject returnValue;
		
		if(coinPool.Count > 0)
		{
			returnValue = coinPool[coinPool.Count-1];
			coinPool.RemoveAt(coinPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(coinPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
		}
		
		// The copy is moved before it is activated, so it appears at the requested spot rather
		// than at the parking position.
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Returns a coin without touching any tracking collection: it is hidden, parked at this
	/// object's position and pushed back on the free list. Nothing checks for repeats, so returning
	/// the same coin twice lists it twice and two later getCoin calls would hand out the same
	/// object.
	/// </summary>
	public void removeCoinFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		coinPool.Add(coin);
	}
	/// <summary>
	/// Does the same as removeCoinFromTile and also drops the coin from the Coins collection
	/// reached through its ReferenceHelper.Reference. The coin must carry a ReferenceHelper whose
	/// Reference is set, since both are used directly.
	/// </summary>
	public void removeCoin(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		
		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.Coins.Remove(coin);
		
		coinPool.Add(coin);
	}
	
	// COIN LEFT
	public GameObject getLeftCoin(Vector3 position)
	{
		// Uses the same pop-or-instantiate scheme as getCoin, over the left-coin list that Awake
		// seeds with 150.
		GameObject returnValue;
		
		if(coinLeftPool.Count > 0)
		{
			returnValue = coinLeftPool[coinLeftPool.Count-1];
			coinLeftPool.RemoveAt(coinLeftPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(coinLeftPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a left coin without updating any tracking collection.
	/// </summary>
	public void removeLeftCoinFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		coinLeftPool.Add(coin);
	}
	/// <summary>
	/// Removes the coin from Reference.LeftCoins before pooling it; the hide, park and push steps
	/// match removeCoin.
	/// </summary>
	public void removeLeftCoin(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;

		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.LeftCoins.Remove(coin);

		coinLeftPool.Add(coin);
	}
	
	// COIN RIGHT
	public GameObject getRightCoin(Vector3 position)
	{
		// Uses the same scheme as getCoin, over the right-coin list that starts at 150.
		GameObject returnValue;
		
		if(coinRightPool.Count > 0)
		{
			returnValue = coinRightPool[coinRightPool.Count-1];
			coinRightPool.RemoveAt(coinRightPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(coinRightPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a right coin without updating any tracking collection.
	/// </summary>
	public void removeRightCoinFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		coinRightPool.Add(coin);
	}
	/// <summary>
	/// Drops the coin from Reference.RightCoins on its ReferenceHelper before pooling it.
	/// </summary>
	public void removeRightCoin(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;

		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.RightCoins.Remove(coin);
		
		coinRightPool.Add(coin);
	}
	
	// COIN BOOST
	public GameObject getBoostCoin(Vector3 position)
	{
		// Uses the same scheme as getCoin, over the boost-coin list that starts at 150.
		GameObject returnValue;
		
		if(coinBoostPool.Count > 0)
		{
			returnValue = coinBoostPool[coinBoostPool.Count-1];
			coinBoostPool.RemoveAt(coinBoostPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(coinBoostPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
			
		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a boost coin without updating any tracking collection.
	/// </summary>
	public void removeBoostCoinFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		coinBoostPool.Add(coin);
	}
	/// <summary>
	/// Drops the coin from Reference.BoostCoins before pooling it.
	/// </summary>
	public void removeBoostCoin(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;

		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.BoostCoins.Remove(coin);

		coinBoostPool.Add(coin);
	}
	
	// GEM
	public GameObject getGem(Vector3 position)
	{
		// Uses the same scheme as getCoin, over the gem list that starts at 150.
		GameObject returnValue;
		
		if(gemPool.Count > 0)
		{
			returnValue = gemPool[gemPool.Count-1];
			gemPool.RemoveAt(gemPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(gemPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
			
		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// The parameter is named coin, but the object goes back to the gem list.
	/// </summary>
	public void removeGemFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		gemPool.Add(coin);
	}
	/// <summary>
	/// Drops the gem from Reference.Gems before pooling it.
	/// </summary>
	public void removeGem(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;

		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.Gems.Remove(coin);

		gemPool.Add(coin);
	}
	
	// PLOW
	public GameObject getPlow(Vector3 position)
	{
		// Specials start with only 2 copies, so a third plow in use at once is instantiated here
		// and joins the list when it is returned.
		GameObject returnValue;
		
		if(plowPool.Count > 0)
		{
			returnValue = plowPool[plowPool.Count-1];
			plowPool.RemoveAt(plowPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(plowPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
			
		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a plow without updating any tracking collection.
	/// </summary>
	public void removePlowFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		plowPool.Add(coin);
	}
	/// <summary>
	/// Drops the plow from Reference.Plow before pooling it.
	/// </summary>
	public void removePlow(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;

		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.Plow.Remove(coin);
		
		plowPool.Add(coin);
	}
	
	// GUTS
	public GameObject getGuts(Vector3 position)
	{
		// Guts pickups follow the same scheme and start with 2 copies.
		GameObject returnValue;
		
		if(gutsPool.Count > 0)
		{
			returnValue = gutsPool[gutsPool.Count-1];
			gutsPool.RemoveAt(gutsPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(gutsPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
			
		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a guts pickup without updating any tracking collection.
	/// </summary>
	public void removeGutsFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		gutsPool.Add(coin);
	}
	/// <summary>
	/// Drops the object from Reference.Guts before pooling it.
	/// </summary>
	public void removeGuts(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;

		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.Guts.Remove(coin);

		gutsPool.Add(coin);
	}
	
	// MONEY (testing money rush)
	public GameObject getGoldRush(Vector3 position)
	{
		// Gold rush pickups draw from moneyPool and moneyPrefab.
		GameObject returnValue;
		
		if(moneyPool.Count > 0)
		{
			returnValue = moneyPool[moneyPool.Count-1];
			moneyPool.RemoveAt(moneyPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(moneyPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
			
		}
		
		returnValue.transform.position = position;

		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a gold rush pickup into moneyPool without updating any tracking collection.
	/// </summary>
	public void removeGoldRushFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		moneyPool.Add(coin);
	}
	/// <summary>
	/// Drops the object from Reference.GoldRush, then pushes it onto moneyPool.
	/// </summary>
	public void removeGoldRush(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;

		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.GoldRush.Remove(coin);
		
		moneyPool.Add(coin);
	}
	
	// CASH
	public GameObject getCash(Vector3 position)
	{
		// Cash pickups draw from doublePool and doublePrefab.
		GameObject returnValue;
		
		if(doublePool.Count > 0)
		{
			returnValue = doublePool[doublePool.Count-1];
			doublePool.RemoveAt(doublePool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(doublePrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a cash pickup into doublePool without updating any tracking collection.
	/// </summary>
	public void removeCashFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		doublePool.Add(coin);
	}
	/// <summary>
	/// Drops the object from Reference.Cash, then pushes it onto doublePool.
	/// </summary>
	public void removeCash(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		
		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.Cash.Remove(coin);
		
		doublePool.Add(coin);
	}
	
	// LEAD (Testing Lead Rush)
	public GameObject getLead(Vector3 position)
	{
		// Lead pickups draw from luckyPool and luckyPrefab.
		GameObject returnValue;
		
		if(luckyPool.Count > 0)
		{
			returnValue = luckyPool[luckyPool.Count-1];
			luckyPool.RemoveAt(luckyPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(luckyPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a lead pickup into luckyPool without updating any tracking collection.
	/// </summary>
	public void removeLeadFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		luckyPool.Add(coin);
	}
	/// <summary>
	/// Drops the object from Reference.Lead, then pushes it onto luckyPool.
	/// </summary>
	public void removeLead(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		
		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.Lead.Remove(coin);
		
		luckyPool.Add(coin);
	}
	
	// TOOL KIT (testing Instant fix)
	public GameObject getToolKit(Vector3 position)
	{
		// Tool kits follow the same scheme and start with 2 copies.
		GameObject returnValue;
		
		if(toolKitPool.Count > 0)
		{
			returnValue = toolKitPool[toolKitPool.Count-1];
			toolKitPool.RemoveAt(toolKitPool.Count-1);
		}
		else
		{
	        returnValue = Instantiate(toolKitPrefab, transform.position, Quaternion.identity) as GameObject;
            returnValue.transform.parent = transform;
			
		}
		
		returnValue.transform.position = position;
		
		returnValue.SetActiveRecursively(true);
		return returnValue;
	}
	
	/// <summary>
	/// Pools a tool kit without updating any tracking collection.
	/// </summary>
	public void removeToolKitFromTile(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;
		toolKitPool.Add(coin);
	}
	/// <summary>
	/// Drops the object from Reference.ToolKit before pooling it.
	/// </summary>
	public void removeToolKit(GameObject coin)
	{
		coin.SetActiveRecursively(false);
		coin.transform.position = transform.position;

		ReferenceHelper rH = coin.GetComponent<ReferenceHelper>();
		rH.Reference.ToolKit.Remove(coin);

		toolKitPool.Add(coin);
	}
	
	// EXPLOSIONS !
	public void ActivateGemExplosion(Vector3 position)
	{
		// Moves the next copy in the gem-explosion ring to position and calls Activate on its
		// ActivationManager. No copy is checked for being free: with maxExplosions = 3, calls go
		// to copies 0, 1 and 2, then back to 0, whatever state copy 0 is in.
		GameObject gemExplosion = gemExplosionPool[nextGemExplosion];
		
		gemExplosion.transform.position = position;
		gemExplosion. GetComponent<ActivationManager>().Activate();
		
		nextGemExplosion ++;
		
		// The index rises by one per call, so it hits maxExplosions exactly and wraps there. With
		// maxExplosions = 3, index 2 becomes 3, then 0.
		if(nextGemExplosion == maxExplosions)
		{
			nextGemExplosion = 0;
		}
	}
	
	/// <summary>
	/// Uses the same ring scheme as ActivateGemExplosion with its own index, so the three kinds
	/// cycle independently.
	/// </summary>
	public void ActivateTreeExplosion(Vector3 position)
	{
		GameObject treeExplosion = treeExplosionPool[nextTreeExplosion];
		
		treeExplosion.transform.position = position;
		treeExplosion. GetComponent<ActivationManager>().Activate();
		
		nextTreeExplosion ++;
		
		if(nextTreeExplosion == maxExplosions)
		{
			nextTreeExplosion = 0;
		}
	}
	
	/// <summary>
	/// Rock explosions cycle through their own ring in the same way.
	/// </summary>
	public void ActivateRockExplosion(Vector3 position)
	{
		GameObject rockExplosion = rockExplosionPool[nextRockExplosion];
		
		rockExplosion.transform.position = position;
		rockExplosion. GetComponent<ActivationManager>().Activate();
		
		nextRockExplosion ++;
		
		if(nextRockExplosion == maxExplosions)
		{
			nextRockExplosion = 0;
		}
	}
}
