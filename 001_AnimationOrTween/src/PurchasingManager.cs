/*
 * Static helpers that spend and add the player's money held in GameManager.GameStatsObj.Money.
 * Purchase checks the balance and then deducts. PurchasePowerUp prices a power-up's next rank and
 * raises the rank only after payment succeeds.
 */
using UnityEngine;

public class PurchasingManager {

	/// <summary>
	/// Price table by rank being bought: going from rank 2 to rank 3 costs 10000. Any rank outside
	/// 0 to 5 costs 99999.
	/// </summary>
	public static int GetPowerUpCost( int nextRank )
	{
        int	cost;
        switch (nextRank)
        {
            case 0: cost = 0; break;
            case 1: cost = 500; break;
            case 2: cost = 2500; break;
            case 3: cost = 10000; break;
            case 4: cost = 25000; break;
            case 5: cost = 50000; break;
            default:    
                // should never get used (MAX rank?)
                cost = 99999; 
                break;
        }
        return cost;
	}

    public static bool CanSpendMoney(int cost)
    {
        // A balance equal to cost passes; only a smaller one shows the error.
        if (GameManager.GameStatsObj.Money < cost)
        {
            // not enough money!
            string _message = "You need " + cost.ToString("N0") + " coins for that item.";
            GameManager.GUIManagerObj.Error("Not enough cash!", _message, true);
            return false;
        }
        return true;
    }

	/// <summary>
	/// Deducts without checking the balance; Purchase runs CanSpendMoney first.
	/// </summary>
	public static void SpendMoney(int cost)
	{
		GameManager.GameStatsObj.Money -= cost;
	}

	public static void PurchaseMoney(int amount)
	{
		GameManager.GameStatsObj.Money += amount;
		
		// play coin sfx
		SoundManager.PlaySFX( GameManager.TruckObj.AUDIO_BUY_Coins );
	}

	public static bool Purchase(int cost)
	{
        if (CanSpendMoney(cost))
        {
            SpendMoney(cost);
            return true;
        }
        return false;
	}

	public static bool PurchasePowerUp(PowerUp.Type type)
	{
		PowerUp powerup = GameManager.PowerUpManagerObj.PowerUps[type];
		int cost = GetPowerUpCost( powerup.Rank+1 );

		// The rank is checked before paying, so a power-up at max rank is never charged.
		if (powerup.CanAddRank())
		{
            if (Purchase(cost))
            {
                powerup.AddRank();
                return true;
            }
		}
        else
        {
            // can't add powerup rank !
            GameManager.GUIManagerObj.Error("Master", type.ToString() + " is already at max rank!", false);
        }
        
        // failed to buy ...
        return false;
	}
}
