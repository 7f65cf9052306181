using UnityEngine;

// this class contains static helper functions that are not in the built-in Mathf.
public class Utils : MonoBehaviour {
	
	public static bool GETLEFT {
		get {
			return Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow);
		}
	}
	
	public static bool GETRIGHT {
		get {
			return Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow);
		}
	}
	
	/// <summary>
	/// Any nonzero value, including a negative one, counts as true.
	/// </summary>
	public static bool IntToBool(int i) {
		return i == 0 ? false : true;
	}
    	
	/// <summary>
	/// Returns the string converted to currency notation from raw currency
	/// e.g. $100,000
	/// </summary>
	/// <returns>
	/// The coin string.
	/// </returns>
	/// <param name='amount'>
	/// Raw value of currency to convert to text
	/// </param>
	public static string CoinString(int amount)
	{
		// "N0" groups digits by the current culture, e.g. 100000 becomes "100,000" followed by the
		// unit.
		return amount.ToString("N0") + GameManager.GameStatsObj.moneyUnit;
	}
	
	public static string[] WhiteSpace() {
		string[] chars = {" ", "\n", "\r"};
		return chars;
	}
	
	public static bool RandomChance(int percentChanceToSucceed)
	{
		int rand = Random.Range(0, 100);	//this gets a random value between 0 and 99
		// For example, 0 never succeeds and 100 or more always succeeds.
		return rand < percentChanceToSucceed;
	}
}
