using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one SingleUse per type and carries an item picked up in one run into the next through
/// saved stats.
/// </summary>
public class SingleUseManager : MonoBehaviour {
	
	/**	Singleton */
	private static SingleUseManager instance;
	
	private Dictionary<SingleUse.Type, SingleUse> singleUseItems;
	
	// This is gross, but used for saving the selectable objects.
	private Dictionary<int, SingleUse.Type> singleUseIndexToType;
	
	private SingleUse.Type singleUsePickedUp;
	
	/** Used for the situations where the player wants to collect a toolkit via a normal pick up method.*/
	public static bool ToolKitReadyFromPickUp;
	
	/// <summary>
	/// On first access the manager is created, parented and filled with items.
	/// </summary>
	public static SingleUseManager Instance{
		get{
			if(instance == null){
				instance = new GameObject("SingleUseManager").AddComponent<SingleUseManager>();
				instance.transform.parent = GameManager.ManagerContainer;
				
				instance.Initialize();
			}
			
			return instance;
		}
	}
	
	public static Dictionary<SingleUse.Type, SingleUse> SingleUseItems{
		get{
			return Instance.singleUseItems;
		}
	}
	
	public static Dictionary<int, SingleUse.Type> SingleUseIndexToType{
		get{
			return Instance.singleUseIndexToType;
		}
	}
	
	/** Primarily used so that the dropdown indicator doesn't get shown.*/
	public static bool HaveOneSelectable{
		get{
			foreach(SingleUse s in SingleUseItems.Values){
				if(s.IsSelectableOnStart){
					return true;
				}
			}
			return false;
		}
	}

	public static SingleUse.Type SingleUsePickedUp{
		get{
			return Instance.singleUsePickedUp;
		}
	}
	
	/// <summary>
	/// Indices 0..2 must match the order of the selectable objects. A new type needs an entry here
	/// and a matching selectable.
	/// </summary>
	private void Initialize() {
	// HACK: The ordering is important and works but is not nice looking. Basically, this is because
	// it needs to be consistent with the indices of the selectable objects.
		singleUseIndexToType = new Dictionary<int, SingleUse.Type>();
		singleUseIndexToType.Add(0, SingleUse.Type.LEAD);
		singleUseIndexToType.Add(1, SingleUse.Type.MONEY);
		singleUseIndexToType.Add(2, SingleUse.Type.TOOL_KIT);
		
		singleUseItems = new Dictionary<SingleUse.Type, SingleUse>();
		foreach(SingleUse.Type type in SingleUseIndexToType.Values){
			singleUseItems.Add(type, new SingleUse(type));
		}
	}

	public static void StartGame(){
		foreach(SingleUse s in SingleUseItems.Values){
			// Per-run state is reset first so the carried-over pick-up applied below is not wiped.
			s.Initialize();
		}
		
		// Update the cash multiplier in case we are using single use.
		GameManager.GameStatsObj.UpdateCashMultiplier();
		ToolKitReadyFromPickUp = false; // If the tool kit was picked up but the game restart before, restart, this var indicates whether or not the player has the toolkit.
		
		// See if player had a clover bounds with them on the last round.
		// If so, we can save the fact that they did collect a single use and if it's useable on start.
		// NOTE: We cannot save it in the PowerUpManager, because the world generation occurs before
		// the start game. We need this to know whether or not to use the toolkit for example.
		Instance.singleUsePickedUp = (SingleUse.Type) StatsManager.Instance.GetInt("SingleUsePickedUp");
		
		if(SingleUsePickedUp != SingleUse.Type.NONE){
			// LEAD and MONEY start at once. The tool kit is only flagged as ready, because it is
			// never active.
			if(SingleUsePickedUp == SingleUse.Type.LEAD || SingleUsePickedUp == SingleUse.Type.MONEY){
				ActivateSingleUsePickUp(SingleUsePickedUp);
			}
			else if(SingleUsePickedUp == SingleUse.Type.TOOL_KIT){
				ToolKitReadyFromPickUp = true;
				Instance.singleUsePickedUp = SingleUse.Type.NONE; // Mark that we're done with it.
			}
		}
	}
	
	/**	Used for indicating that the user picked up the single use, but shouldn't be used until they
	 * restart.
	 */
	public static void PickUpSingleUse(SingleUse.Type type){
		// Only one pick-up is held at a time. Later ones are ignored until it is consumed.
		if(SingleUsePickedUp != SingleUse.Type.NONE){
			return;
		}
		
		GameManager.HUDManagerObj.NotifySingleUsePickUp(type);
		Instance.singleUsePickedUp = type;
		
		// Saved at once so the pick-up survives a restart and takes effect at the next StartGame.
		StatsManager.Instance.SaveInt("SingleUsePickedUp", (int)SingleUsePickedUp);
		
		GameManager.TerrainManagerObj.ResetSingleUseChance();
	}
	
	/** Used when the player restarts the game and already has a pickup.
	 * Essentially does everything to use it, except updates the cash multiplier, which is important in the
	 * sense that we need to update the cash mulitplier at the end of all the PowerUp and SingleUse inits.
	 * */
	public static void ActivateSingleUsePickUp(SingleUse.Type type){
		// NONE has no entry, so this lookup throws for it. Count is not changed, so a carried
		// pick-up takes no stock.
		SingleUseItems[type].Activate();
		GameManager.HUDManagerObj.NotifySingleUseActivate(type);
		
		// A carried tool kit was let go at StartGame, so an item picked up since is kept.
		if(type != SingleUse.Type.TOOL_KIT)
			Instance.singleUsePickedUp = SingleUse.Type.NONE; // Rest the variable so we're pointing to reality.
		// The saved value follows, so the same pick-up is not applied again next run.
		StatsManager.Instance.SaveInt("SingleUsePickedUp", (int)SingleUsePickedUp); // Now when we save, we've use up the single use used last round.
	}
}
