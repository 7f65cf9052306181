/*
 * UI glue for the scene: it registers itself with GameManager in Awake and forwards button
 * handlers to GameManager and SoundManager. Its static helpers write the current run's distance
 * and coins into any label, and Error fills and pops an error box.
 */
using UnityEngine;

public class GUIManager : MonoBehaviour {
	
	public UILabel lastHighScore;
	
	public UIButtonTween errorBox;
	public UILabel errorTitle;
	public UILabel errorMessage;
	public UIButtonTween moCoinsBroButton;
	
	/// <summary>
	/// Awake runs before any Start in the scene, so other components can reach
	/// GameManager.GUIManagerObj from their own Start.
	/// </summary>
	void Awake()
	{
		GameManager.GUIManagerObj = this;
		
	}
	
	// Use this for initialization
	void Start () {	
	}
	
	public void StartGame() {
		GameManager.StartGame();
	}
	
	public void LoadMainMenu() {
		GameManager.LoadMainMenu();
	}
	
	public void UpdateHighScore()
	{
		if(lastHighScore != null)
		{
			StatsInterface stats = StatsManager.Instance;
			string unit = GameManager.GameStatsObj.distanceUnit;
			
			// Shows the stored submitDistance with the distance unit appended; does nothing when
			// no label is assigned.
			lastHighScore.text = stats.GetInt("submitDistance").ToString() + unit;
		}
	}
	
	public static void UpdateDistance(UILabel label)
	{
		// The int cast truncates toward zero, so 12.9 shows as 12.
		string truncatedDistance = "" + (int)GameManager.GameStatsObj.GUIDistance;
		string unitdist = GameManager.GameStatsObj.distanceUnit;
			
		label.text = truncatedDistance + unitdist;
		
	}
	
	public static void UpdateCollectedMoney(UILabel label)
	{
		string money = Utils.CoinString(GameManager.GameStatsObj.MoneyThisRun);
		
		label.text = money;
	}
	
	public void ToggleMusic()
	{
		SoundManager.ToggleBGM();
	}
	
	public void ToggleSFX()
	{
		SoundManager.ToggleSFX();
	}
	
	public void ToggleVOX()
	{
		SoundManager.ToggleVOX();
	}
	
	public void Pause()
	{
		GameManager.Pause();
	}

	public void Resume()
	{
		GameManager.Resume();
	}
	
	public void Restart()
	{
		GameManager.RestartGame();
	}
	
	public void Error(string title, string msg, bool moCoinsBro = false) {
		errorTitle.text = title;
		errorMessage.text = msg;
		errorBox.SendMessage("OnClick");
		// The error sound always plays; the second tween fires only when moCoinsBro is true.
		SoundManager.PlaySFX(SoundManager.GUI_DJ.AUDI0_Error_NotEnoughMoney, false);
		
		if(moCoinsBro)	
		{
			moCoinsBroButton.SendMessage("OnClick");
		}
	}
}
