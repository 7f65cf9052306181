/*
 * Contract for a stats backend: submitting run distance and coins, fetching leaderboards and user
 * lists, saving and reading named int, float and string values, and reporting whether it is
 * blocking, waiting for stats or authenticated.
 */
using UnityEngine;

public interface StatsInterface
{	
	void Submit(int distance, int coins);
	void SubmitDistance(int distance);
	void SubmitCoins(int coins);
	void GetDistances();
	void GetCoins();
	void GetUsers();
	void GetFriends();
	void SaveInt(string keyName, int keyValue);
	void SaveFloat(string keyName, float keyValue);
	void SaveString(string keyName, string keyValue);
	int    GetInt(string keyName);
	float  GetFloat(string keyName);
	string GetString(string keyName);
	void SaveRightNow();
	
	bool IsBlocking();
	
	UnityEngine.SocialPlatforms.ILeaderboard DistanceLeaderboard();
	UnityEngine.SocialPlatforms.IUserProfile[]  UserList();
	UnityEngine.SocialPlatforms.ILeaderboard CoinsLeaderboard();
	bool IsWaitingForStats();
	bool Authenticated();
	
}
