/*
 * Plays a shop sound effect for each UI event: every public handler passes its matching AudioClip
 * field to SoundManager.PlaySFX. No state is kept between calls, and the handlers can be called in
 * any order. They take no arguments and return nothing, so each can be wired straight to a button
 * event. A clip field left unset is passed on as null.
 */
using UnityEngine;

public class GUISoundsDJ : MonoBehaviour {


    /// <summary>
    /// Played by PlayClickSound for any generic press, not tied to one shop item.
    /// </summary>
    public AudioClip AUDIO_Click;

    // Buy Sounds
    public AudioClip AUDIO_Buy_Alex;
    public AudioClip AUDIO_Select_Alex;
    public AudioClip AUDIO_Buy_Hugh;
    public AudioClip AUDIO_Select_Hugh;
    public AudioClip AUDIO_Buy_Lisa;
    public AudioClip AUDIO_Select_Lisa;
    public AudioClip AUDIO_Buy_UpgradeGuts;
    public AudioClip AUDIO_Buy_UpgradePlow;
    public AudioClip AUDIO_Buy_UpgradeSuperCoin;

    /// <summary>
    /// One-time purchase clips, each played by the OnBuy_OneTime handler with the same suffix.
    /// </summary>
    public AudioClip AUDIO_Buy_OneTimeExtraLife;
    public AudioClip AUDIO_Buy_OneTimeHeadStart;
    public AudioClip AUDIO_Buy_OneTimeCoinMultiplier;

    public AudioClip AUDI0_Error_NotEnoughMoney;

    public GameObject musicButton;
    public GameObject sfxButton;
    public GameObject voiceButton;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
	
	}


    public void PlayClickSound()
    {
        SoundManager.PlaySFX(AUDIO_Click);
    }

    public void OnBuy_Alex()
    {
        SoundManager.PlaySFX(AUDIO_Buy_Alex);
    }

    public void OnSelect_Alex()
    {
        SoundManager.PlaySFX(AUDIO_Select_Alex);
    }

    public void OnBuy_Hugh()
    {
        SoundManager.PlaySFX(AUDIO_Buy_Hugh);
    }

    public void OnSelect_Hugh()
    {
        SoundManager.PlaySFX(AUDIO_Select_Hugh);
    }

    public void OnBuy_Lisa()
    {
        SoundManager.PlaySFX(AUDIO_Buy_Lisa);
    }

    public void OnSelect_Lisa()
    {
        SoundManager.PlaySFX(AUDIO_Select_Lisa);
    }

    /// <summary>
    /// Played when a purchase fails for lack of funds, in place of the buy sound.
    /// </summary>
    public void OnError_NotEnoughMoney()
    {
        SoundManager.PlaySFX(AUDI0_Error_NotEnoughMoney);
    }

    public void OnBuy_UpgradeGuts()
    {
        SoundManager.PlaySFX(AUDIO_Buy_UpgradeGuts);
    }

    public void OnBuy_UpgradeSuperCoin()
    {
        SoundManager.PlaySFX(AUDIO_Buy_UpgradeSuperCoin);
    }

    public void OnBuy_UpgradePlow()
    {
        SoundManager.PlaySFX(AUDIO_Buy_UpgradePlow);
    }

    public void OnBuy_OneTimeCoinMultiplier()
    {
        SoundManager.PlaySFX(AUDIO_Buy_OneTimeCoinMultiplier);
    }

    public void OnBuy_OneTimeExtraLife()
    {
        SoundManager.PlaySFX(AUDIO_Buy_OneTimeExtraLife);
    }
    public void OnBuy_OneTimeHeadStart()
    {
        SoundManager.PlaySFX(AUDIO_Buy_OneTimeHeadStart);
    }  
}
