/*
 * Reports the player's best distance and coin totals to two Social leaderboards, and loads
 * leaderboard scores, the profiles of the players on the distance board, and the local user's
 * friends. Each network call runs in a coroutine that waits for isBlocking to clear, sets it,
 * makes the Social call, and lets its callback clear it again, so these calls go out one at a
 * time. GetUsersAtomic keeps isBlocking set for its whole run and uses isMiniBlocking for its
 * inner steps. Submission progress is kept in PlayerPrefs flags, so a failed report is sent again
 * by a later SubmitStats.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

public class StatsManagerApple : MonoBehaviour, StatsInterface 
{
	/// <summary>
	/// Set while a Social report or load is pending; cleared only by that call's callback, or at
	/// the end of GetUsersAtomic.
	/// </summary>
	bool isBlocking;
	bool isWaitingStats;
	/// <summary>
	/// Set by the submit callbacks to that report's success; SubmitStats reads them once both
	/// reports have finished.
	/// </summary>
	bool coinCB;
	bool distCB;
	/// <summary>
	/// Inner lock used inside GetUsersAtomic, which already holds isBlocking, for the score load
	/// and each profile load.
	/// </summary>
	bool isMiniBlocking;
	ILeaderboard distanceLeaderboard;
	ILeaderboard coinsLeaderboard;
	/// <summary>
	/// Filled one profile at a time by LoadCallBackUsers and cleared at the start of each
	/// GetUsersAtomic run.
	/// </summary>
	private List<IUserProfile> userList = new List<IUserProfile>();

	public bool IsBlocking()
	{
		return isBlocking;
	}

	public bool IsWaitingForStats()
	{
		return isWaitingStats;
	}

	public ILeaderboard DistanceLeaderboard()
	{
		return distanceLeaderboard;
	}

	public ILeaderboard CoinsLeaderboard()
	{
		return coinsLeaderboard;
	}

	public IUserProfile[] UserList()
	{
		// ToArray returns a copy, so callers cannot change the stored list.
		return userList.ToArray();
	}
		
	void Awake()
	{
		isBlocking = false;
		isMiniBlocking = false;
		isWaitingStats = false;
	}

	public bool Authenticated()
	{		
		return Social.localUser.authenticated;
	}

	
	public void Submit(int distance , int coins)
	{
		isWaitingStats = true;
		StartCoroutine(SubmitStats(distance , coins));	
	}

	/// <summary>
	/// Keeps the best values seen in PlayerPrefs. For example, with submitCoins stored as 50 and
	/// coins 30, oldSubmitCoins becomes 50 and nothing else changes. With coins 80, submitCoins
	/// becomes 80 and shouldSubmitCoins becomes 1.
	/// </summary>
	public IEnumerator SubmitStats(int distance , int coins) 
	{
		//save the number that we want to submit
		SaveInt("statsToSubmit", 1);	
		
		if(PlayerPrefs.HasKey("submitCoins")){
			int oldCoins = PlayerPrefs.GetInt("submitCoins");
			SaveInt("oldSubmitCoins",oldCoins);
			if(coins > oldCoins)		//if our coin number is greater than we saved then save that number
			{
				SaveInt("submitCoins",coins);			
				SaveInt("shouldSubmitCoins", 1);
			}
		}
		else 
		{
			SaveInt("submitCoins",coins);
			SaveInt("shouldSubmitCoins", 1);
			SaveInt("oldSubmitCoins", 0);
		}
		if(PlayerPrefs.HasKey("submitDistance")){
			int oldDist = PlayerPrefs.GetInt("submitDistance");
			SaveInt("oldSubmitDistance", oldDist);
			if (distance > oldDist) 	//if our distance is greater than we saved then save that number
			{
				SaveInt("submitDistance", distance);
				SaveInt("shouldSubmitDistance", 1);
			}
		}
		else
		{
			SaveInt("submitDistance", distance);
			SaveInt("shouldSubmitDistance", 1);
			SaveInt("oldSubmitDistance", 0);
		}
		
		// When the user is not signed in, these stay false and the else branch below decides
		// whether statsToSubmit can be cleared.
		coinCB = false;
		distCB = false;//we set these to false
		if (Social.localUser.authenticated) //if we are logged in then we will try to submit
		{
			// The saved bests are sent, so one that failed to report earlier is not lost to a
			// lower run.
			SubmitDistance(PlayerPrefs.GetInt("submitDistance"));
			// The coin submit is waited for until it has reported, after the distance callback
			// freed it; this loop then waits for the coin callback.
			yield return StartCoroutine(SubmitCoinsAtomic(PlayerPrefs.GetInt("submitCoins")));
			while (isBlocking)
				yield return null;		
		}		
		//if we submitted both successfully then remember we have nothing to submit
		if (distCB && coinCB) 
		{
			SaveInt("statsToSubmit", 0);
		}//otherwise we need to check if we should submit again or not
		else 
		{
			// A missing flag counts as 0, meaning nothing is waiting to be sent.
			int shouldD = 0;
			int shouldC = 0;
			if(PlayerPrefs.HasKey("shouldSubmitDistance")){
				shouldD = PlayerPrefs.GetInt("shouldSubmitDistance");
			}
			if(PlayerPrefs.HasKey("shouldSubmitCoins")){
				shouldC = PlayerPrefs.GetInt("shouldSubmitCoins");
			}			
			if (shouldC == 0 && shouldD == 0) {
				SaveInt("statsToSubmit", 0);
			}	
		}
		// When the user is not signed in, this is reached in the same frame as Submit, without
		// waiting.
		isWaitingStats = false;
	}

	/// <summary>
	/// Doesn't wait for the report. SubmitStats depends on the coroutine running up to its first
	/// yield at once, so the lock is already taken before the coin submit starts.
	/// </summary>
	public void SubmitDistance(int distance)
	{
		StartCoroutine(SubmitDistanceAtomic(distance));
	}

	public void SubmitCoins(int coins)
	{
		StartCoroutine(SubmitCoinsAtomic(coins));
	}

	IEnumerator SubmitDistanceAtomic(int distance)
	{

		while(isBlocking) {
			yield return null;
		}

		isBlocking = true;

		Social.ReportScore (distance, "distanceIRT" , SubmitCallBackDistance);

	}

	IEnumerator SubmitCoinsAtomic(int coins)
	{

		while(isBlocking) {
			yield return null;
		}

		isBlocking = true;

		Social.ReportScore (coins, "CoinsIRT", SubmitCallBackCoins);

	}

	/// <summary>
	/// On failure the should flag stays set, so the next SubmitStats tries again. The lock is
	/// released in either case.
	/// </summary>
	void SubmitCallBackDistance(bool success)
	{
		distCB = success;
		if (success) {
			SaveInt("shouldSubmitDistance", 0);
		}

		isBlocking = false;
	}
	
	void SubmitCallBackCoins(bool success)
	{
		coinCB = success;
		if (success) {
			SaveInt("shouldSubmitCoins", 0);
		}
		
		isBlocking = false;
	}

	public void GetDistances()
	{
		StartCoroutine(GetDistancesAtomic());
	}

	public void GetCoins()
	{
		StartCoroutine(GetCoinsAtomic());
	}

	IEnumerator GetDistancesAtomic()
	{
		while(isBlocking) {
			yield return null;
		}

		isBlocking = true;
		// Each call replaces the stored board, and its scores are only filled once
		// LoadCallBackDistance has run.
		distanceLeaderboard = Social.CreateLeaderboard();
		distanceLeaderboard.id = "distanceIRT";
		distanceLeaderboard.LoadScores (LoadCallBackDistance);

	}

	IEnumerator GetCoinsAtomic()
	{
		while(isBlocking) {
			yield return null;
		}
		
		isBlocking = true;
		coinsLeaderboard = Social.CreateLeaderboard();
		coinsLeaderboard.id = "CoinsIRT";
		coinsLeaderboard.LoadScores (LoadCallBackCoins);
	}

	/// <summary>
	/// Also replaces distanceLeaderboard, so DistanceLeaderboard() then returns this board.
	/// </summary>
	private IEnumerator PopulateUserAtomic()
	{		
		while(isMiniBlocking) {
			yield return null;
		}
		isMiniBlocking = true;
		distanceLeaderboard = Social.CreateLeaderboard();
		distanceLeaderboard.id = "distanceIRT";
		distanceLeaderboard.LoadScores (LoadCallBackPopulate);	
	}
	
	/// <summary>
	/// The success value is ignored, so a failed load still frees the lock.
	/// </summary>
	void LoadCallBackDistance(bool success)
	{
		isBlocking = false;
	}
	
	void LoadCallBackCoins(bool success)
	{
		isBlocking = false;
	}

	void LoadCallBackPopulate(bool success)
	{
		isMiniBlocking = false;
	}	
	
	public void GetUsers()
	{
		StartCoroutine(GetUsersAtomic());
	}

	public IEnumerator GetUsersAtomic()
	{
		while(isBlocking) {
			yield return null;
		}
		
		isBlocking = true;
		// PopulateUserAtomic runs at once up to its first yield and sets isMiniBlocking before the
		// loop below checks it.
		StartCoroutine(PopulateUserAtomic());
		while(isMiniBlocking) {
			yield return null;
		}

		userList.Clear ();

		// Loads one profile per score and waits for each one. An empty board leaves userList
		// empty.
		foreach(IScore score in distanceLeaderboard.scores)
		{
			isMiniBlocking = true;
			Social.LoadUsers (new string[]{score.userID}, LoadCallBackUsers);
			while(isMiniBlocking) {
				yield return null;
			}
		}

		isBlocking = false;
	}

	public void LoadCallBackUsers(IUserProfile[] newUsers)
	{
		if (newUsers != null && newUsers.Length > 0)
		{
			for (int a = 0; a < newUsers.Length; a++) {
				userList.Add(newUsers[a]);
			}
		}
		// Runs even when no profile came back, so the loop in GetUsersAtomic still moves on.
		isMiniBlocking = false;
		
	}

	public void GetFriends()
	{
		StartCoroutine(GetFriendsAtomic());
	}

	IEnumerator GetFriendsAtomic()
	{
		while(isBlocking) {
			yield return null;
		}
		
		isBlocking = true;
		Social.localUser.LoadFriends (LoadCallBackFriends);
	}

	void LoadCallBackFriends(bool success)
	{
		isBlocking = false;
	}


	public void SaveInt(string keyName, int keyValue)
	{
		PlayerPrefs.SetInt(keyName, keyValue);
	}

	public void SaveFloat(string keyName, float keyValue)
	{
		PlayerPrefs.SetFloat(keyName, keyValue);
	}

	public void SaveString(string keyName, string keyValue)
	{
		PlayerPrefs.SetString(keyName, keyValue);
	}

	/// <summary>
	/// A missing key gives 0, so it cannot be told apart from a stored 0.
	/// </summary>
	public int GetInt(string keyName)
	{
		if(PlayerPrefs.HasKey(keyName))
		{
			return PlayerPrefs.GetInt(keyName);
		}
		return 0;
	}

	public float GetFloat(string keyName)
	{
		if(PlayerPrefs.HasKey(keyName))
		{
			return PlayerPrefs.GetFloat(keyName);
		}
		return 0;
	}

	public string GetString(string keyName)
	{
		if(PlayerPrefs.HasKey(keyName))
		{
			return PlayerPrefs.GetString(keyName);
		}
		return string.Empty;
	}

	/// <summary>
	/// The Save methods above only set values. This call writes them to storage.
	/// </summary>
	public void SaveRightNow()
	{
		PlayerPrefs.Save();
	}
}
