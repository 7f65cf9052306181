/*
 * Fills two leaderboard tables, distance and coins, from the stats service when the panel is
 * displayed. OnDisplay starts OnDisplayAtomic, which clears every row and waits on a login step if
 * needed. It then requests scores and users, waits for them and writes name, formatted score and
 * rank into the rows in order. Each table is three parallel label lists, and status messages go
 * into the first distance name label.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;

public class LeaderBoardManager : MonoBehaviour {

	public UIPanel leaderboard;
	public List<UILabel> DistanceName; 
	public List<UILabel> DistancePoints; 
	public List<UILabel> DistanceNumber;
	public List<UILabel> CoinsName; 
	public List<UILabel> CoinsPoints; 
	public List<UILabel> CoinsNumber;
	
	bool isLock;
	
	// Use this for initialization
	void Start () {
		ClearBoard();
		isLock = false;
	}
	
	void ClearBoard() {
		// The name list sets the loop count, so the points and number lists must be at least as
		// long. DistanceName also needs at least one entry for the status texts.
		for(int loop = 0; loop < CoinsName.Count; loop++) {
			CoinsName[loop].text = "";
			CoinsPoints[loop].text = "";
			CoinsNumber[loop].text = "";
		}
		
		for(int loop = 0; loop < DistanceName.Count; loop++) {
			DistanceName[loop].text = "";
			DistancePoints[loop].text = "";
			DistanceNumber[loop].text = "";
		}
	}
	
	public void OnDisplay()
	{
		StartCoroutine(OnDisplayAtomic());
	}
	
	public IEnumerator OnDisplayAtomic() {
		ClearBoard();
			
		if(!StatsManager.Instance.Authenticated())
		{
			StartCoroutine(LogIn());
			DistanceName[0].text = "Submitting your high score...";
			// Waits until the lock is released and the stats service has neither pending stats nor
			// a blocking request.
			while(isLock || StatsManager.Instance.IsWaitingForStats() || StatsManager.Instance.IsBlocking())
			{
				yield return null;
			}
		}
			
		// Checked again after the wait; if still not authenticated, the failure text is shown
		// instead of scores.
		if(StatsManager.Instance.Authenticated())
		{			
			StatsManager.Instance.GetDistances();
			StatsManager.Instance.GetCoins();
			StatsManager.Instance.GetUsers();
			
			while(StatsManager.Instance.IsBlocking())
			{
				// Rewritten every frame while requests are outstanding.
				DistanceName[0].text = "Loading...";
				yield return null;
			}
			
			int coinMax = CoinsName.Count;	
			int distMax = DistanceName.Count;
			
			int distCount = 0;
			// Fills rows in leaderboard order and stops when rows run out; names over 20
			// characters are cut to 20 plus "...", and a user missing from the list shows no name.
			foreach(IScore score in StatsManager.Instance.DistanceLeaderboard().scores)
			{
				if(distCount < distMax)
				{
					IUserProfile user = FindUser(score.userID);
					string myName = (user != null) ? user.userName : string.Empty;
					if(myName.Length > 20)
					{
						myName = myName.Substring(0, 20) + "...";
					}
					DistanceName[distCount].text = myName;
					DistancePoints[distCount].text = score.formattedValue;
					DistanceNumber[distCount].text = score.rank.ToString(); 
					distCount++;
				}
				else
				{
					break;
				}
			}
			
			int coinCount = 0;
			// Same row filling as the distance table, applied to coin scores.
			foreach(IScore score in StatsManager.Instance.CoinsLeaderboard().scores)
			{
				if(coinCount < coinMax)
				{
					IUserProfile user = FindUser(score.userID);
					string myName = (user != null) ? user.userName : string.Empty;
					if(myName.Length > 20)
					{
						myName = myName.Substring(0, 20) + "...";
					}
					CoinsName[coinCount].text = myName;
					CoinsPoints[coinCount].text = score.formattedValue;
					CoinsNumber[coinCount].text = score.rank.ToString();
					coinCount++;
				}
				else
				{
					break;
				}
			}
		}
		else
		{	
			DistanceName[0].text = "Failed to log-in :(";
		}
		
		yield return null;
	}
	
	IUserProfile FindUser(string userId)
	{
		foreach(IUserProfile user in StatsManager.Instance.UserList())
		{
			if(userId == user.id)
				return user;
		}
		return null;
	}
	
	IEnumerator LogIn()
	{
		while (isLock)
		{
			yield return null;
		}

		isLock = true;
		
		isLock = false;
	}
	
	 void ProcessAuthentication (bool success) {		
		//if we got a successful authentication
		if (success) {
			if(StatsManager.Instance.Authenticated())
			{
				// Stored totals are submitted only when the statsToSubmit flag reads 1; friends
				// are requested after any successful authentication.
				if(PlayerPrefs.HasKey("statsToSubmit"))
				{	
					int dirty = StatsManager.Instance.GetInt("statsToSubmit");
					
					if(dirty == 1)
					{
						int distance = StatsManager.Instance.GetInt("submitDistance");
						
						int coins = StatsManager.Instance.GetInt("submitCoins");	
						
						StatsManager.Instance.Submit(distance,coins);
					}
				}
				StatsManager.Instance.GetFriends();
			}
		}
		
		// Cleared whatever the outcome.
		isLock = false;
	}
}
