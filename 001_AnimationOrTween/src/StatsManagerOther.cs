/*
 * Keeps a player's best distance and coin totals in PlayerPrefs and posts them to one web API,
 * from which it also reads two leaderboards and a user list. Start picks a user name and launches
 * FirstLogOn, which waits for the IsOnline check and then resends any stats still marked pending.
 * Submit runs SubmitStats, which stores the best values before posting and clears the pending mark
 * on success. Each other request runs as a coroutine that waits for isBlocking to be false and
 * then holds it, so only one of them talks to the server at a time. Every post carries a timestamp
 * and an MD5 digest built by Md5Sum.
 */
using System;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Collections;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class StatsManagerOther : MonoBehaviour, StatsInterface
{
    

    
	/// <summary>
	/// Name sent in every post; Start sets it from the saved nickname or from the device
	/// identifier.
	/// </summary>
	private FruitHatingUser localUser;
	/// <summary>
	/// Each Atomic coroutine takes this for its whole request and releases it at the end, while the
	/// others wait one frame at a time. Coroutines run on the main thread with no yield between the
	/// check and the set, so two of them cannot both take it.
	/// </summary>
	private bool isBlocking;
	/// <summary>
	/// True from Submit until SubmitStats finishes, whether or not a post was sent.
	/// </summary>
	private bool isWaitingStats;
	private bool coinCB;
	private bool distCB;
	/// <summary>
	/// Filled by GetUsersAtomic; UserList hands out a copy as an array.
	/// </summary>
	private List<FruitHatingUser> userList = new List<FruitHatingUser>();
	
public bool IsBlocking()
{
	return isBlocking;
}
public bool IsWaitingForStats()
{
	return isWaitingStats;
}
public UnityEngine.SocialPlatforms.ILeaderboard DistanceLeaderboard(){
	return distanceLeaderboard;
}
public UnityEngine.SocialPlatforms.ILeaderboard CoinsLeaderboard(){
	return coinsLeaderboard;
}
public UnityEngine.SocialPlatforms.IUserProfile[] UserList(){
	return userList.ToArray();
}
	
	/// <summary>
	/// Resets the flags before Start runs, so FirstLogOn and IsOnline begin with no check in
	/// progress.
	/// </summary>
	void Awake()
	{
		isBlocking = false;
		isLoggingOn = false;
		isWaitingStats = false;
		authenticated = false;
	}
	
	// Use this for initialization
	void Start () 
	{
		// A saved nickname wins; without one the name is built from the device identifier, so the
		// same device gets the same name on every run.
		if(StatsManager.Instance.GetInt("HaveNickname") == 1)
			localUser = new FruitHatingUser(StatsManager.Instance.GetString("Nickname"));
		else
			localUser = new FruitHatingUser("Android_"+SystemInfo.deviceUniqueIdentifier);
		// StartCoroutine runs FirstLogOn up to its first yield at once; both leaderboards are
		// created only after that, and their getters return null until Start has run.
		StartCoroutine(FirstLogOn());
		distanceLeaderboard = new FruitHatingLeaderboard();
		coinsLeaderboard = new FruitHatingLeaderboard();
	}
	/// <summary>
	/// IsOnline sets isLoggingOn before its first yield, so the loop below already sees true and
	/// waits for the whole check.
	/// </summary>
	IEnumerator FirstLogOn()
	{
		StartCoroutine(IsOnline());
		while(isLoggingOn)
			yield return null;
		// Resends only when online and a previous run left statsToSubmit at 1, using the best
		// values SubmitStats stored.
		if(authenticated && PlayerPrefs.HasKey("statsToSubmit"))
		{
			int shouldSubmit = GetInt("statsToSubmit");
			
			if(shouldSubmit == 1)
			{
				int sDist = GetInt("submitDistance");
				int sCoins = GetInt("submitCoins");
				StatsManager.Instance.Submit(sDist, sCoins);
			}
		}
	}
	private bool authenticated;
	private bool isLoggingOn;
	/// <summary>
	/// Sets authenticated from whether a plain request to the API returns without error;
	/// overlapping callers wait on isLoggingOn, so one check runs at a time.
	/// </summary>
	IEnumerator IsOnline()
	{
		while(isLoggingOn)
			yield return null;
		isLoggingOn = true;
			WWW request = new WWW("http://stats.example/api");
			yield return request;
			if(request.error == null)
				authenticated = true;
			else
				authenticated = false;
		isLoggingOn = false;
	}
	/// <summary>
	/// Returns the result of the last finished check at once; the check started here updates
	/// authenticated only after its request completes.
	/// </summary>
	public bool Authenticated()
	{
		StartCoroutine(IsOnline());
		return authenticated;
	}
	public void Submit(int distance, int coins)
	{
		isWaitingStats = true;
		StartCoroutine(SubmitStats(distance, coins));
	}
	/// <summary>
	/// Stores each stat's best before any network use, so a failed post leaves them for FirstLogOn
	/// on a later start. For example, with submitCoins at 50, coins 30 keeps 50 and leaves
	/// shouldSubmitCoins as it was, while coins 80 stores 80 and sets that flag to 1. A key not yet
	/// present is stored with its flag at 1 and its old value at 0.
	/// </summary>
	public IEnumerator SubmitStats(int distance, int coins)
	{
		SaveInt("statsToSubmit", 1);
		if(PlayerPrefs.HasKey("submitCoins"))
		{
			int oldCoins = GetInt("submitCoins");
			SaveInt("oldSubmitCoins", oldCoins);
			if(coins > oldCoins)
			{
				SaveInt("submitCoins", coins);
				SaveInt("shouldSubmitCoins", 1);
			}
		}
		else
		{
			//this means the old are actually new!
			SaveInt("submitCoins", coins);
			SaveInt("shouldSubmitCoins", 1);
			SaveInt("oldSubmitCoins", 0);
		}
		
		if(PlayerPrefs.HasKey("submitDistance"))
		{
			int oldDist = GetInt("submitDistance");
			SaveInt("oldSubmitDistance", oldDist);
			if(distance > oldDist)
			{
				SaveInt("submitDistance", distance);
				SaveInt("shouldSubmitDistance", 1);
			}
		}
		else
		{
			//this means the old are actually new!
			SaveInt("submitDistance", distance);
			SaveInt("shouldSubmitDistance", 1);
			SaveInt("oldSubmitDistance", 0);
		}
		
		
		// Without authentication no post is made and success stays false.
		bool success = false;
		if(authenticated)
		{
			WWWForm form = new WWWForm();
			form.AddField("action", "postscore");
			form.AddField("name", localUser.userName);
			form.AddField("distance", distance);
			form.AddField("coins", coins);
			form.AddField("deviceid", SystemInfo.deviceUniqueIdentifier);
			// Seconds since the Unix epoch as a double turned into text; the form and the digest
			// must use this same string.
			string ts = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds+string.Empty;
			form.AddField("ts", ts);
			// Digest input is name:deviceid:coins:distance:ts in that order, e.g.
			// P:d1:80:340:1000.5; Md5Sum adds its suffix before hashing.
			string hash = Md5Sum(localUser.userName+":"+SystemInfo.deviceUniqueIdentifier+":"+coins+":"+distance+":"+ts);
			form.AddField("hash", hash);
			WWW request = new WWW("http://stats.example/api", form);
			yield return request;
			if(request.error == null)
			{
				// The pending mark is cleared only once the server has accepted the post.
				SaveInt("statsToSubmit", 0);
				success = true;
			
			}
		}
		// On failure the mark is cleared only if both shouldSubmit flags read 0; if either is 1 it
		// stays for the next start.
		if(!success)
		{
			int shouldD = GetInt("shouldSubmitDistance");
			int shouldC = GetInt("shouldSubmitCoins");
			if(shouldC == 0 && shouldD == 0)
				SaveInt("statsToSubmit", 0);
		}
		isWaitingStats = false;
		
	}
	public void SubmitDistance(int distance)
	{
		StartCoroutine(SubmitDistanceAtomic(distance));
	}
	public void SubmitCoins(int coins)
	{
		StartCoroutine(SubmitCoinsAtomic(coins));
	}
	/// <summary>
	/// Posts distance alone, with 0 as coins in both the form and the digest; it waits for and
	/// holds isBlocking, and ignores the reply.
	/// </summary>
	private IEnumerator SubmitDistanceAtomic(int distance)
	{
		while(isBlocking)
			yield return null;
		isBlocking = true;
		WWWForm form = new WWWForm();
		form.AddField("action", "postscore");
		form.AddField("name", localUser.userName);
		form.AddField("distance", distance);
		form.AddField("coins", 0);
		form.AddField("deviceid", SystemInfo.deviceUniqueIdentifier);
		string ts = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds+string.Empty;
		form.AddField("ts", ts);
		string hash = Md5Sum(localUser.userName+":"+SystemInfo.deviceUniqueIdentifier+":"+0+":"+distance+":"+ts);
		form.AddField("hash", hash);
		WWW request = new WWW("http://stats.example/api", form);
		yield return request;
		isBlocking = false;
	}
	/// <summary>
	/// Same as SubmitDistanceAtomic, but posts coins with 0 as distance.
	/// </summary>
	private IEnumerator SubmitCoinsAtomic(int coins)
	{
		while(isBlocking)
			yield return null;
		isBlocking = true;
		WWWForm form = new WWWForm();
		form.AddField("action", "postscore");
		form.AddField("name", localUser.userName);
		form.AddField("distance", 0);
		form.AddField("coins", coins);
		form.AddField("deviceid", SystemInfo.deviceUniqueIdentifier);
		string ts = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds+string.Empty;
		form.AddField("ts", ts);
		string hash = Md5Sum(localUser.userName+":"+SystemInfo.deviceUniqueIdentifier+":"+coins+":"+0+":"+ts);
		form.AddField("hash", hash);
		WWW request = new WWW("http://stats.example/api", form);
		yield return request;
		isBlocking = false;
	}
	public void GetDistances(){
        StartCoroutine(GetDistancesAtomic());
	}
	public void GetCoins(){
		StartCoroutine(GetCoinsAtomic());
	}
	/// <summary>
	/// Clears the board before asking, so a failed or rejected request leaves it empty. A reply
	/// with success true and a result array gets a fresh board with one score per entry, ranked
	/// from 1 in reply order.
	/// </summary>
	IEnumerator GetDistancesAtomic(){
		while(isBlocking)
			yield return null;
		isBlocking = true;
		distanceLeaderboard.Clear();
		WWWForm form = new WWWForm();
		form.AddField("action", "getdist");
		
		WWW request = new WWW("http://stats.example/api", form);
		yield return request;
		if(request.error == null)
		{		
			// A reply that is not the expected JSON is taken as a failed request.
			try
			{
				// fix for dictionary problems in AOT
				JsonReader reader = new JsonReader( request.text );
				Dictionary<string,object> tDict = (Dictionary<string,object>)reader.Deserialize();
				if (tDict.ContainsKey ("success") && (bool)tDict ["success"] == true &&
					tDict.ContainsKey ("result")) {
					List<Dictionary<string,object>> listOfDict = new List<Dictionary<string,object>>(((Dictionary<string,object>[])tDict["result"]));
					distanceLeaderboard = new FruitHatingLeaderboard();
					int rank = 1;
					foreach(Dictionary<string,object> entry in listOfDict){
						// Each entry's distance and id must deserialize as int, and the id becomes
						// the score's user ID as text. For example, a third entry with distance
						// 340 and id 7 gives rank 3, value 340 and user "7".
						FruitHatingLeaderboard.FruitHatingScore temp = new FruitHatingLeaderboard.FruitHatingScore("distance", (int)entry["distance"], ((int)entry["id"])+string.Empty, rank);
						rank++;
						distanceLeaderboard.AddUser(temp);
					}
				}
			}
			catch(Exception)
			{
			}
		}
		// Reached on every path, because the catch keeps an exception from skipping this release.
		isBlocking = false;
	}
	/// <summary>
	/// Same as GetDistancesAtomic for the coins board, reading each entry's coins field.
	/// </summary>
	IEnumerator GetCoinsAtomic(){
		while(isBlocking)
			yield return null;
		isBlocking = true;
		coinsLeaderboard.Clear();
		WWWForm form = new WWWForm();
		form.AddField("action", "getcoins");
		
		WWW request = new WWW("http://stats.example/api", form);
		yield return request;
		if(request.error == null)
		{		
			try
			{
				// fix for dictionary problems in AOT
				JsonReader reader = new JsonReader( request.text );
				Dictionary<string,object> tDict = (Dictionary<string,object>)reader.Deserialize();
				if (tDict.ContainsKey ("success") && (bool)tDict ["success"] == true &&
					tDict.ContainsKey ("result")) {
					List<Dictionary<string,object>> listOfDict = new List<Dictionary<string,object>>(((Dictionary<string,object>[])tDict["result"]));
					coinsLeaderboard = new FruitHatingLeaderboard();
					int rank = 1;
					foreach(Dictionary<string,object> entry in listOfDict){
						FruitHatingLeaderboard.FruitHatingScore temp = new FruitHatingLeaderboard.FruitHatingScore("coins", (int)entry["coins"], ((int)entry["id"])+string.Empty, rank);
						rank++;
						coinsLeaderboard.AddUser(temp);
					}
				}
			}
			catch(Exception)
			{
			}
		}
		isBlocking = false;
	}
	public void GetUsers(){
		StartCoroutine(GetUsersAtomic());
	}
	/// <summary>
	/// Holds isBlocking across two requests and builds the list from both replies. Users come from
	/// the distance reply first, then from coins entries whose id is not yet listed. If the first
	/// request fails, the second can still fill the list.
	/// </summary>
	public IEnumerator GetUsersAtomic()
	{
		while(isBlocking)
			yield return null;
		isBlocking = true;
		userList.Clear();
		WWWForm form = new WWWForm();
		form.AddField("action", "getdist");
		
		WWW request = new WWW("http://stats.example/api", form);
		yield return request;
		
		if(request.error == null)
		{		
			try
			{
				// fix for dictionary problems in AOT
				JsonReader reader = new JsonReader( request.text );
				Dictionary<string,object> tDict = (Dictionary<string,object>)reader.Deserialize();
				if (tDict.ContainsKey ("success") && (bool)tDict ["success"] == true &&
					tDict.ContainsKey ("result")) {
					List<Dictionary<string,object>> listOfDict = new List<Dictionary<string,object>>(((Dictionary<string,object>[])tDict["result"]));
					foreach(Dictionary<string,object> entry in listOfDict){
						// Each entry needs a string name and an int id; a missing or mistyped
						// field throws and ends this reply's loop.
						FruitHatingUser temp = new FruitHatingUser((string)entry["name"], ((int)entry["id"])+string.Empty);
						userList.Add(temp);
					}
				}
			}
			catch(Exception)
			{
			}
		}
		form = new WWWForm();
		form.AddField("action", "getcoins");
		
		request = new WWW("http://stats.example/api", form);
		yield return request;
		
		if(request.error == null)
		{		
			try
			{
				// fix for dictionary problems in AOT
				JsonReader reader = new JsonReader( request.text );
				Dictionary<string,object> tDict = (Dictionary<string,object>)reader.Deserialize();
				if (tDict.ContainsKey ("success") && (bool)tDict ["success"] == true &&
					tDict.ContainsKey ("result")) {
					List<Dictionary<string,object>> listOfDict = new List<Dictionary<string,object>>(((Dictionary<string,object>[])tDict["result"]));
					foreach(Dictionary<string,object> entry in listOfDict){
						FruitHatingUser temp = new FruitHatingUser((string)entry["name"], ((int)entry["id"])+string.Empty);
						// A user already listed from the distances is not added twice.
						if(!userList.Exists(u => u.id == temp.id))
							userList.Add(temp);
					
					}
				}
			}
			catch(Exception)
			{
			}
		}
		isBlocking = false;
	}
	public void GetFriends()
	{
		StartCoroutine(GetFriendsAtomic());
	}
	private IEnumerator GetFriendsAtomic()
	{
		while(isBlocking)
			yield return null;
		isBlocking = true;
		isBlocking = false;
	}
	
	/// <summary>
	/// Appends a fixed suffix, hashes the UTF-8 bytes with MD5, and writes each of the 16 bytes as
	/// two lowercase hex digits, giving 32 characters.
	/// </summary>
	public string Md5Sum(string strToEncrypt)
    {
       strToEncrypt = strToEncrypt+":YOUR_SHARED_SECRET"; //secret
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
       byte[] bytes = ue.GetBytes(strToEncrypt);
       // hash bytes
       System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
       byte[] hashBytes = md5.ComputeHash(bytes);
       // Convert the hash bytes to a string (base 16)
       string hashString = "";
       for (int i = 0; i < hashBytes.Length; i++)
       {
           // The pad keeps leading zeros: byte 10 gives "a", which becomes "0a".
           hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
       }
       return hashString.PadLeft(32, '0');
    }
	
	/// <summary>
	/// Minimal user profile: its fields are set only in a constructor and read through getters,
	/// with friend off, state offline and no image.
	/// </summary>
	private class FruitHatingUser :  IUserProfile{
		private string username;
		private string userid;
		private bool isfriend;
		private UserState myState;
		private Texture2D myImage;
		public FruitHatingUser(){
			username = string.Empty;
			userid = string.Empty;
			isfriend = false;
			myState = UserState.Offline;
			myImage = null;
		}
		public FruitHatingUser(string name){
			username = name;
			// Without a server ID, the ID is the name plus a random number from 0 to 1337, so
			// "Nick" may become "Nick42" and it can differ between runs.
			userid = name + UnityEngine.Random.Range(0,1338)+string.Empty;
			isfriend = false;
			myState = UserState.Offline;
			myImage = null;
		}
		public FruitHatingUser(string name, string id){
			username = name;
			userid = id;
			isfriend = false;
			myState = UserState.Offline;
			myImage = null;
		}
		public string userName{
			get{
				return username;
			}
		}
		public string id{
			get{
				return userid;
			}
		}
		public bool isFriend{
			get{
				return isfriend;
			}
		}
		public UserState state{
			get{
				return myState;
			}
		}
		public Texture2D image{
			get{
				return myImage;
			}
		}
	}
	/// <summary>
	/// In-memory leaderboard that the Get coroutines fill through AddUser. The constructor used
	/// here gives range 0 to 1 and maxRange 0, while the titled one opens both to int.MaxValue.
	/// </summary>
	private class FruitHatingLeaderboard : ILeaderboard {
		private string myId;
		private UserScope myUserScope;
		private Range myRange;
		private TimeScope myTimeScope;
		private bool myLoading;
		private FruitHatingScore myLocalUserScore;
		private uint myMaxRange;
		private List<FruitHatingScore> myScores;
		private string myTitle;
		public FruitHatingLeaderboard(){
			myId = string.Empty;
			myUserScope = UserScope.Global;
			myRange = new Range(0,1);
			myTimeScope = TimeScope.AllTime;
			myLoading = false;
			myLocalUserScore = new FruitHatingScore();
			myMaxRange = 0;
			myScores = new List<FruitHatingScore>();
			myTitle = string.Empty;
		}
		public FruitHatingLeaderboard(string newId, string newTitle){
			myId = newId;
			myUserScope = UserScope.Global;
			myRange = new Range(0,int.MaxValue);
			myTimeScope = TimeScope.AllTime;
			myLoading = false;
			myLocalUserScore = new FruitHatingScore();
			myMaxRange = int.MaxValue;
			myScores = new List<FruitHatingScore>();
			myTitle = newTitle;
		}
		
		public string id{
			get{
				return myId;
			}
			
			set{
				myId = value;
			}
		}
		public UserScope userScope{
			get{
				return myUserScope;
			}
			set{
				myUserScope = value;
			}
		}
		public Range range{
			get{
				return myRange;
			}
			set{
				myRange = value;
			}
		}
		public TimeScope timeScope{
			get{
				return myTimeScope;
			}
			set{
				myTimeScope = value;
			}
		}
		public bool loading{
			get{
				return myLoading;
			}
			set{
				myLoading = value;
			}
		}
		public IScore localUserScore{
			get{
				return myLocalUserScore;
			}
			set{
				// Accepts only a FruitHatingScore; any other IScore throws an
				// InvalidCastException.
				myLocalUserScore = (FruitHatingScore)value;
			}
		}
		public uint maxRange{
			get{
				return myMaxRange;
			}
			set{
				myMaxRange = value;
			}
		}
		public IScore[] scores{
			get{
				// Returns a new array on each call, so changing that array does not change the
				// board.
				return myScores.ToArray();
			}
			set{
				// The array's runtime type must be FruitHatingScore[], or the cast throws.
				myScores = new List<FruitHatingScore>((FruitHatingScore[])value);
			}
		}
		public string title{
			get{
				return myTitle;
			}
			set{
				myTitle = value;
			}
		}
		
		public void LoadScores(Action<bool> callback){
			
			
		}
		
		public void SetUserFilter(string[] userIDs){
			
			
		}
		public void AddUser(FruitHatingScore newUser){
			myScores.Add(newUser);
		}
		public void Clear(){
			myScores.Clear();	
		}
		
		/// <summary>
		/// formattedValue is the score as plain decimal text; without a date argument a fixed date
		/// is used.
		/// </summary>
		public class FruitHatingScore : IScore{
			private string myLeaderboardID;
			private long myValue;
			private DateTime myDate;
			private string myFormattedValue;
			private string myUserID;
			private int myRank;
			
			
			public FruitHatingScore(){
				myLeaderboardID = string.Empty;
				myValue = 0;
				myDate = new DateTime(2012, 11, 29);
				myFormattedValue = string.Empty;
				myUserID = string.Empty;
				myRank = 0;
			}
			public FruitHatingScore(string leaderboard, long newScore, string id, int newRank){
				myLeaderboardID = leaderboard;
				myValue = newScore;
				myDate = new DateTime(2012, 11, 29);
				myFormattedValue = newScore+string.Empty;
				myUserID = id;
				myRank = newRank;
			}
			public FruitHatingScore(string leaderboard, long newScore, string id, DateTime newDate, int newRank){
				myLeaderboardID = leaderboard;
				myValue = newScore;
				myDate = newDate;
				myFormattedValue = newScore+string.Empty;
				myUserID = id;
				myRank = newRank;
			}
			
			
			public string leaderboardID{
				get{
					return myLeaderboardID;
				}
				set{
					myLeaderboardID = value;
				}
			}
			public DateTime date{
				get{
					return myDate;
				}
				set{
					myDate = value;
				}
			}
			public string formattedValue{
				get{
					return myFormattedValue;
				}
				set{
					myFormattedValue = value;
				}
			}
			public string userID{
				get{
					return myUserID;
				}
				set{
					myUserID = value;
				}
			}
			public int rank{
				get{
					return myRank;
				}
				set{
					myRank = value;
				}
			}
			public long value{
				get{
					return myValue;
				}
				set{
					myValue = value;
				}
			}
			
			public void ReportScore(Action<bool> callback){
			}
		}
	}
	/// <summary>
	/// Created in Start and replaced by a new object on each successful fetch.
	/// </summary>
	private FruitHatingLeaderboard distanceLeaderboard;
	private FruitHatingLeaderboard coinsLeaderboard;
	
	
	public void SaveInt (string keyName, int keyValue) {
		PlayerPrefs.SetInt(keyName, keyValue);
	}

	public void SaveFloat (string keyName, float keyValue) {
		PlayerPrefs.SetFloat(keyName, keyValue);
	}

	public void SaveString(string keyName, string keyValue) {
		PlayerPrefs.SetString(keyName, keyValue);
	}
			
	/// <summary>
	/// Missing keys read as 0, which SubmitStats and FirstLogOn treat as not set or not pending.
	/// </summary>
	public int GetInt (string keyName) {
		if (PlayerPrefs.HasKey(keyName)) {
			return PlayerPrefs.GetInt(keyName);
		} else {
			return 0;
		}
	}

	public float GetFloat (string keyName) {
		if (PlayerPrefs.HasKey(keyName)) {
			return PlayerPrefs.GetFloat(keyName);
		} else {
			return 0;
		}
	}

	public string GetString(string keyName) {
		if (PlayerPrefs.HasKey(keyName)) {
			return PlayerPrefs.GetString(keyName);
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Writes pending PlayerPrefs changes to storage; the Save methods above do not call it.
	/// </summary>
	public void SaveRightNow () {
		PlayerPrefs.Save();
	}
}
