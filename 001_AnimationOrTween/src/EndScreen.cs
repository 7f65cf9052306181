/*
 * Builds and shows the results screen after the player dies. Update waits a set delay once the
 * game enters the died state. ShowEndScreen then banks the run's coins, fills the labels and
 * starts ShowEndScreenAtomic, which waits on StartCalculatingEndScreen before bringing the panel
 * in. The calculation compares this run's distance with the stored best and with either the last
 * run or the nearest leaderboard score. It lays out repeated map tiles, three bar lengths and two
 * markers that can be mirrored. It snapshots the marker transforms and bar widths first, so
 * returnPositions can destroy the tiles and put everything back.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;

public class EndScreen : MonoBehaviour
{
	public UIButtonTween nicknameBringIn;
	public UIInput nicknameField;
	bool haveNickname;
	
	public UIButtonTween solicitationTrigger;
	
	public GameObject endScreenEnable;
	
	public GameObject endScreen;

	public UILabel deathDistanceLabel;
	public UILabel deathMoneyLabel;
	public UILabel deathTotalLabel;
	
	public GameObject mapPrefab;
	public GameObject mapFinalPos;
	public Transform startMapPos;
	/// <summary>
	/// Width of one map tile in UI pixels; the tile count, tile placement and bar lengths are all
	/// built from it.
	/// </summary>
	private int sizeOfMapInPixels = 1136;
	private int sizeOfMap { get { return (sizeOfMapInPixels * 2); } }
	private List<GameObject> extraMaps = new List<GameObject>();

	public GameObject myLinePos;
	public GameObject myLineScale;
	public GameObject myHSLinePos;
	public GameObject myHSLineScale;
	public GameObject friendPos;
	public GameObject friendScale;
	public GameObject blackScaleTop;
	public GameObject blackScaleBottom;

	public UILabel myLabel;
	public UILabel hsLabel;
	public UILabel friendLabel;
	public UILabel friendLabelName;
	
	public GameObject labelLengthYellow;
	public GameObject gradientLengthYellow;
	public GameObject labelLengthRed;
	public GameObject gradientLengthRed;

	/// <summary>
	/// Set from the start of ShowEndScreenAtomic until StartCalculatingEndScreen finishes its
	/// layout; the panel is not brought in while it is set.
	/// </summary>
	bool isBlocking;
	int totalMaps = 0;
	/// <summary>
	/// Bar widths for this run, the stored best and the comparison score; the last two differ from
	/// the first by the clamped offsets computed in StartCalculatingEndScreen.
	/// </summary>
	float totalScaleMe;
	float totalScaleMeHS;
	float totalScaleFriend;
	
	/// <summary>
	/// Bar widths from before they are stretched to the screen width, put back by returnPositions.
	/// </summary>
	float oldWidthTop;
	float oldWidthBot;

	/// <summary>
	/// Snapshot in Add order: for each of the yellow label, yellow gradient, red label and red
	/// gradient, its position, localPosition and localScale (12 entries), then its rotation and
	/// localRotation in the quaternion list (8 entries). returnPositions reads these by fixed
	/// index, so both sides must keep the same order.
	/// </summary>
	private List<Vector3> hsVecReset = new List<Vector3>(4*3);
	private List<Quaternion> hsQuatReset = new List<Quaternion>(4*2);

	public float delay;
	
	private EggTimer countDown;

	// Use this for initialization
	void Start ()
	{
		countDown = new EggTimer();
		// The nickname flag is kept as an int; SaveNickname writes 1.
		haveNickname = Utils.IntToBool(StatsManager.Instance.GetInt("HaveNickname"));
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(GameManager.CurrFrameState == GameManager.GameState.DIED)
		{
			// The timer is ticked before it is set, so on the first died frame the Set below takes
			// effect, and JustFinished is only tested on later frames.
			countDown.Update();
			
			// Entering the died state starts the countdown; the else branch means ShowEndScreen is
			// never tried on the same frame the countdown is set.
			if(GameManager.LastFrameState != GameManager.GameState.DIED)
			{
				countDown.Set(delay);
			}
			else if (countDown.JustFinished)
			{
				ShowEndScreen();
			}
		}
	}
	
	void UpdateEndTotal()
	{
		deathTotalLabel.text = Utils.CoinString(GameManager.GameStatsObj.Money);
		
	}
	
	float CalculateTotalReward()
	{
		return GameManager.GameStatsObj.MoneyThisRun;
	}
	
	void ShowEndScreen()
	{
		endScreenEnable.SendMessage("OnClick");

		// The run's coins are cut to an int and added to the banked total before any label is
		// filled.
		int totalReward = (int) CalculateTotalReward();
		GameManager.GameStatsObj.Money += totalReward;
		
		GUIManager.UpdateDistance (deathDistanceLabel);
		GUIManager.UpdateCollectedMoney (deathMoneyLabel);
		
		// Layout and the panel tween run as a coroutine; the nickname prompt below is triggered in
		// the same frame.
		StartCoroutine (ShowEndScreenAtomic());
		
		ShowNicknameField ();
		
		int powerUpCost = PurchasingManager.GetPowerUpCost(1);
		// The offer is queued only when banked money covers the cost returned for argument 1 and
		// no power-up types are available; it then waits until a nickname exists, so it follows
		// the nickname prompt when one is shown.
		if(GameManager.GameStatsObj.Money >= powerUpCost && GameManager.PowerUpManagerObj.AvailableTypes.Count == 0)
		{
			StartCoroutine(SolicitPlayerWaitForNickname());
		}
	}
	
	void ShowNicknameField()
	{
		if(!haveNickname)
		{
			nicknameBringIn.SendMessage("OnClick");
		}
	}
	
	/// <summary>
	/// Saves the flag and the field text, and sets haveNickname, which releases
	/// SolicitPlayerWaitForNickname. An empty field is saved as is.
	/// </summary>
	public void SaveNickname()
	{
		string playerName = nicknameField.text;
		
		StatsManager.Instance.SaveInt("HaveNickname", 1);
		StatsManager.Instance.SaveString("Nickname", playerName);
		
		haveNickname = true;
	}

	IEnumerator SolicitPlayerWaitForNickname()
	{
		// Checks once per frame; if no nickname is ever saved, the offer never appears.
		while(!haveNickname)
		{
			yield return null;
		}
		
		SolicitPlayer();
		
	}
	
	void SolicitPlayer()
	{
		// Without a trigger, both the analytics page log and the tween are skipped.
		if(solicitationTrigger != null)
		{
			GoogleAnalyticsHelper.LogPage("&SolicitingPlayer");
			solicitationTrigger.SendMessage("OnClick");
		}
	}

	IEnumerator ShowEndScreenAtomic()
	{
		isBlocking = true;
		
		// StartCoroutine runs the calculation at once up to its first yield. When not
		// authenticated it never waits, so isBlocking is already false below and the panel comes
		// in on the same frame.
		StartCoroutine(StartCalculatingEndScreen());
		
		while(isBlocking)
		{
			yield return null;
		}
		
		endScreen.SendMessage("OnClick");
		yield return null;

	}

	IEnumerator StartCalculatingEndScreen()
	{
		hsVecReset.Add(labelLengthYellow.transform.position);
		hsVecReset.Add(labelLengthYellow.transform.localPosition);
		hsVecReset.Add(labelLengthYellow.transform.localScale);
		hsVecReset.Add(gradientLengthYellow.transform.position);
		hsVecReset.Add(gradientLengthYellow.transform.localPosition);
		hsVecReset.Add(gradientLengthYellow.transform.localScale);
		hsVecReset.Add(labelLengthRed.transform.position);
		hsVecReset.Add(labelLengthRed.transform.localPosition);
		hsVecReset.Add(labelLengthRed.transform.localScale);
		hsVecReset.Add(gradientLengthRed.transform.position);
		hsVecReset.Add(gradientLengthRed.transform.localPosition);
		hsVecReset.Add(gradientLengthRed.transform.localScale);

		hsQuatReset.Add(labelLengthYellow.transform.rotation);
		hsQuatReset.Add(labelLengthYellow.transform.localRotation);
		hsQuatReset.Add(gradientLengthYellow.transform.rotation);
		hsQuatReset.Add(gradientLengthYellow.transform.localRotation);
		hsQuatReset.Add(labelLengthRed.transform.rotation);
		hsQuatReset.Add(labelLengthRed.transform.localRotation);
		hsQuatReset.Add(gradientLengthRed.transform.rotation);
		hsQuatReset.Add(gradientLengthRed.transform.localRotation);

		// totalDistHS is the stored best, totalDist is this run, and totalDistFriend starts as the
		// previous run's saved figure.
		int totalDistHS = StatsManager.Instance.GetInt("oldSubmitDistance");

		int totalDist = (int)GameManager.GameStatsObj.GUIDistance;
		int totalDistFriend = StatsManager.Instance.GetInt("prevRunDistance");
		
		int preDist = (int)GameManager.GameStatsObj.GUIDistance;
		int preCoins = GameManager.GameStatsObj.MoneyThisRun;
		// realPrevRunDistance keeps the true run, while prevRunDistance is capped at the stored
		// best. Example: best 500 and run 700 save 700 and 500, and the comparison score also
		// becomes 500. Best 500 and run 300 save 300 twice, and the comparison keeps the earlier
		// saved value.
		StatsManager.Instance.SaveInt("realPrevRunDistance", preDist);
		if(preDist > totalDistHS)
		{
			preDist = totalDistHS;
			totalDistFriend = preDist;
		}
		StatsManager.Instance.SaveInt("prevRunDistance", preDist);
		StatsManager.Instance.SaveInt("prevRunCoins", preCoins);
		
		// Default comparison label, replaced only when a leaderboard score is picked.
		friendLabelName.text = "Last Run";
		
		if(StatsManager.Instance.Authenticated())
		{
			StatsManager.Instance.GetDistances();
			StatsManager.Instance.GetUsers();
			
			while(StatsManager.Instance.IsBlocking())
			{
				yield return null;
			}
			
			string closestFriend = string.Empty;
			int minDist = int.MaxValue;
			int closestScore = 0;
			// Picks the score nearest the old best that does not belong to the local user; ties
			// keep the first found, and a score whose user is not in the list is skipped.
			foreach(UnityEngine.SocialPlatforms.IScore score in StatsManager.Instance.DistanceLeaderboard().scores)
			{
				IUserProfile user = FindUser(score.userID);
				if(Mathf.Abs(totalDistHS - (int) score.value) < minDist && user != null
					&& user.userName != Social.localUser.userName)
				{
					minDist = Mathf.Abs(totalDistHS - (int) score.value);
					closestFriend = user.userName;
					closestScore = (int) score.value;
				}
			}
			
			if(!closestFriend.Equals(string.Empty))
			{
				totalDistFriend = closestScore;
				
				// Names over 10 characters become their first 10 characters plus "...".
				if(closestFriend.Length > 10)
				{
					closestFriend = closestFriend.Substring(0, 10) + "...";
				}
				
				friendLabelName.text = closestFriend;
			}
		}

		// Read before any marker is mirrored; both flips below shift by this yellow label's x
		// scale.
		float lenOfLabel = labelLengthYellow.transform.localScale.x;
		
		oldWidthTop = blackScaleTop.transform.localScale.x;
		oldWidthBot = blackScaleBottom.transform.localScale.x;
		// Both black bars are stretched to the screen's pixel width; their old widths were kept
		// for returnPositions.
		Vector3 stretchBar = new Vector3(Camera.mainCamera.pixelWidth, blackScaleTop.transform.localScale.y, blackScaleTop.transform.localScale.z);
		blackScaleTop.transform.localScale = stretchBar;
		stretchBar = new Vector3(Camera.mainCamera.pixelWidth, blackScaleBottom.transform.localScale.y, blackScaleBottom.transform.localScale.z);
		blackScaleBottom.transform.localScale = stretchBar;


		hsLabel.text = "" + totalDistHS;
		myLabel.text = "" + totalDist;
		friendLabel.text = "" + totalDistFriend;
		
		// Offsets from this run's bar are a quarter of the distance gap, divided as ints before
		// the cast, then clamped to half the screen width either way. Example on a 1136 px screen:
		// best 1000 and run 200 give 800/4 = 200; best 5000 and run 0 give 1250, clamped to 568;
		// best 100 and run 103 give -3/4 = 0.
		float diff = Mathf.Clamp((float)( (totalDistHS - totalDist) / 4 ), (Camera.mainCamera.pixelWidth / 2f) * (-1f), (Camera.mainCamera.pixelWidth / 2f));
		float friendDiff = Mathf.Clamp((float)( (totalDistFriend - totalDist) / 4 ), (Camera.mainCamera.pixelWidth / 2f) * (-1f), (Camera.mainCamera.pixelWidth / 2f));
		
		// Smallest tile count, at least one, whose total width reaches the screen width: 1136 px
		// needs 1 tile, 2048 px needs 2.
		totalMaps = 1;
		while(totalMaps * sizeOfMapInPixels < Camera.mainCamera.pixelWidth)
		{
			totalMaps++;
		}
		
		// This run's bar is half the distance left over after whole tiles, plus the full tile
		// span. Example: run 1500 with 2 tiles gives 364/2 + 2272 = 2454.
		totalScaleMe = ((totalDist % sizeOfMapInPixels) / 2f);
		totalScaleMe += totalMaps * sizeOfMapInPixels;
		totalScaleMeHS = totalScaleMe + diff;
		totalScaleFriend = totalScaleMe + friendDiff;

		// Only when the best is strictly below this run, the yellow marker is mirrored (label
		// about Y, gradient about X), both parts move left by lenOfLabel, and diff grows by the
		// same amount.
		if(totalDistHS - totalDist < 0)
		{
			labelLengthYellow.transform.Rotate(0,180.0f,0);
			Vector3 terribleVector = labelLengthYellow.transform.localPosition;
			terribleVector.x += -lenOfLabel;
			labelLengthYellow.transform.localPosition = terribleVector;
			gradientLengthYellow.transform.Rotate(180.0f,0,0);
			terribleVector = gradientLengthYellow.transform.localPosition;
			terribleVector.x += -lenOfLabel;
			gradientLengthYellow.transform.localPosition = terribleVector;
			diff += lenOfLabel;
		}
		// Same flip for the red marker when the comparison score is below this run.
		if(totalDistFriend - totalDist < 0)
		{
			labelLengthRed.transform.Rotate(0,180.0f,0);
			Vector3 terribleVector = labelLengthRed.transform.localPosition;
			terribleVector.x += -lenOfLabel;
			labelLengthRed.transform.localPosition = terribleVector;
			gradientLengthRed.transform.Rotate(180.0f,0,0);
			terribleVector = gradientLengthRed.transform.localPosition;
			terribleVector.x += -lenOfLabel;
			gradientLengthRed.transform.localPosition = terribleVector;
			friendDiff += lenOfLabel;
		}

		
		// startMapPos is moved to each tile's local x only to read its world position for
		// Instantiate; its local and world positions are put back after the loop.
		Transform newPos = startMapPos;
		Vector3 startPos = newPos.position;
		Vector3 startLocalPos = newPos.localPosition;
		for(int w = 0; w < totalMaps; w++)
		{
			newPos.localPosition = new Vector3(w * sizeOfMapInPixels, newPos.localPosition.y, newPos.localPosition.z);
			GameObject tGO = (GameObject)Instantiate(mapPrefab, newPos.position, Quaternion.identity);
			// Tiles are parented beside startMapPos, set to unit scale and recorded so
			// returnPositions can destroy them.
			tGO.transform.parent = startMapPos.transform.parent;
			tGO.transform.localScale = Vector3.one;
			extraMaps.Add(tGO);
		}
		newPos.localPosition = startLocalPos;
		newPos.position = startPos;

		Vector3 tempVec = new Vector3(-1*(Camera.mainCamera.pixelWidth/2f), mapFinalPos.transform.localPosition.y, mapFinalPos.transform.localPosition.z);
		mapFinalPos.transform.localPosition = tempVec;
		
		// Each bar is shifted left by this run's width, then its x scale is set to its own total.
		tempVec = new Vector3(totalScaleMe * -1, myLineScale.transform.localPosition.y, myLineScale.transform.localPosition.z);
		myLineScale.transform.localPosition = tempVec;
		tempVec = new Vector3(totalScaleMe * -1, myHSLineScale.transform.localPosition.y, myHSLineScale.transform.localPosition.z);
		myHSLineScale.transform.localPosition = tempVec;
		tempVec = new Vector3(totalScaleMe * -1, friendScale.transform.localPosition.y, friendScale.transform.localPosition.z);
		friendScale.transform.localPosition = tempVec;

		tempVec = new Vector3(totalScaleMe, myLineScale.transform.localScale.y, myLineScale.transform.localScale.z);
		myLineScale.transform.localScale = tempVec;
		tempVec = new Vector3(totalScaleMeHS, myHSLineScale.transform.localScale.y, myHSLineScale.transform.localScale.z);
		myHSLineScale.transform.localScale = tempVec;
		tempVec = new Vector3(totalScaleFriend, friendScale.transform.localScale.y, friendScale.transform.localScale.z);
		friendScale.transform.localScale = tempVec;
		
		// Markers: this run at 0, the best at diff and the comparison at friendDiff, with the flip
		// shifts included.
		tempVec = new Vector3(0, myLinePos.transform.localPosition.y, myLinePos.transform.localPosition.z);
		myLinePos.transform.localPosition = tempVec;
		tempVec = new Vector3(diff, myHSLinePos.transform.localPosition.y, myHSLinePos.transform.localPosition.z);
		myHSLinePos.transform.localPosition = tempVec;
		tempVec = new Vector3(friendDiff, friendPos.transform.localPosition.y, friendPos.transform.localPosition.z);
		friendPos.transform.localPosition = tempVec;

		isBlocking = false;
		yield return null;
	}

	/// <summary>
	/// Undoes StartCalculatingEndScreen: it destroys every tile, restores the four marker
	/// transforms from the snapshot and the two bar widths, then clears the snapshot. With no
	/// snapshot taken, the index reads throw.
	/// </summary>
	public void returnPositions()
	{
		while(extraMaps.Count > 0)
		{
			GameObject g = extraMaps[0];
			extraMaps.RemoveAt(0);
			Destroy(g);
		}
		labelLengthYellow.transform.position = hsVecReset[0];
		labelLengthYellow.transform.localPosition = hsVecReset[1];
		labelLengthYellow.transform.localScale = hsVecReset[2];
		gradientLengthYellow.transform.position = hsVecReset[3];
		gradientLengthYellow.transform.localPosition = hsVecReset[4];
		gradientLengthYellow.transform.localScale = hsVecReset[5];
		labelLengthRed.transform.position = hsVecReset[6];
		labelLengthRed.transform.localPosition = hsVecReset[7];
		labelLengthRed.transform.localScale = hsVecReset[8];
		gradientLengthRed.transform.position = hsVecReset[9];
		gradientLengthRed.transform.localPosition = hsVecReset[10];
		gradientLengthRed.transform.localScale = hsVecReset[11];
		
		labelLengthYellow.transform.rotation = hsQuatReset[0];
		labelLengthYellow.transform.localRotation = hsQuatReset[1];
		gradientLengthYellow.transform.rotation = hsQuatReset[2];
		gradientLengthYellow.transform.localRotation = hsQuatReset[3];
		labelLengthRed.transform.rotation = hsQuatReset[4];
		labelLengthRed.transform.localRotation = hsQuatReset[5];
		gradientLengthRed.transform.rotation = hsQuatReset[6];
		gradientLengthRed.transform.localRotation = hsQuatReset[7];
		
		Vector3 stretchBar = new Vector3(oldWidthTop, blackScaleTop.transform.localScale.y, blackScaleTop.transform.localScale.z);
		blackScaleTop.transform.localScale = stretchBar;
		stretchBar = new Vector3(oldWidthBot, blackScaleBottom.transform.localScale.y, blackScaleBottom.transform.localScale.z);
		blackScaleBottom.transform.localScale = stretchBar;
		
		hsVecReset.Clear();
		hsQuatReset.Clear();
	}

	/// <summary>
	/// Linear search of the fetched user list by id; returns null when the id is absent.
	/// </summary>
	IUserProfile FindUser(string userId)
	{
		foreach(IUserProfile user in StatsManager.Instance.UserList())
		{
			if(userId == user.id)
				return user;
		}
		return null;
	}
}
