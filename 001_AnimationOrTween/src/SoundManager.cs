/*
 * A lazily created singleton that owns four AudioSources: music, two effect channels and voice.
 * Static properties forward to the single instance. First access builds a GameObject, applies
 * saved on/off settings read from StatsManager under BGM, SFX and VOX (0 on, 1 off), and parents
 * it under the truck. Toggle methods flip a channel's volume and save the new flag. The Play
 * methods do nothing while muted, and SlowMoPitch scales pitch from values captured at startup.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	private bool muted = false;
    private GUISoundsDJ gui_DJ;
    private AudioSource sourceBGM;
	private AudioSource sourceSFX;
	private AudioSource sourceSFX2;
	private AudioSource sourceVOX;
	private float sfxpitch;
	private float bgmpitch;
	
	public static bool Muted
	{
		get { return Instance.muted; }
	}

    public static GUISoundsDJ GUI_DJ
    {
        get { return Instance.gui_DJ; }
    }
	
	public static AudioSource SourceBGM
	{
		get { return Instance.sourceBGM; }
		set { Instance.sourceBGM = value; }
	}
	
	public static AudioSource SourceSFX
	{
		get { return Instance.sourceSFX; }
		set { Instance.sourceSFX = value; }
	}
	
	public static AudioSource SourceSFX2
	{
		get { return Instance.sourceSFX2; }
		set { Instance.sourceSFX2 = value; }
	}
	
	public static AudioSource SourceVOX
	{
		get { return Instance.sourceVOX; }
		set { Instance.sourceVOX = value; }
	}
	
	public static float SFXPitch
	{
		get { return Instance.sfxpitch; }
		set { Instance.sfxpitch = value; }
	}
	
	public static float BGMPitch
	{
		get { return Instance.bgmpitch; }
		set { Instance.bgmpitch = value; }
	}
	
	private static SoundManager instance;
	
	/// <summary>
	/// instance is assigned before Initialize runs, so the property calls inside Initialize reach
	/// this object instead of building another. First access needs GameManager.GUIManagerObj,
	/// GameManager.TruckObj and StatsManager ready, because Initialize uses all three.
	/// </summary>
	public static SoundManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("SoundManager").AddComponent< SoundManager >();
				instance.Initialize();
			}
			return instance;
		}
	}
	
	private void Initialize()
	{
        SourceBGM = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		SourceSFX = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		SourceSFX2 = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		SourceVOX = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		
		gui_DJ = GameManager.GUIManagerObj.gameObject.GetComponent(typeof(GUISoundsDJ)) as GUISoundsDJ;
		
		int savedOption;
		
		// BGM Sound Initialization !
        savedOption = 0;
		savedOption = StatsManager.Instance.GetInt("BGM");
		SourceBGM.loop = true;
		SourceBGM.playOnAwake = false;
		// For a saved 1, the volume is left as created and OnClick is sent to the music button
		// instead, but only if the DJ component and that button exist.
		if(savedOption == 0)
		{
			// default to half volume
			SourceBGM.volume = 0.25f;
		}
		else if(gui_DJ && gui_DJ.musicButton)
		{
			// toggle off the music (force first time o.O)
			gui_DJ.musicButton.SendMessage("OnClick");
		}
		
		// SFX/Sound Initialization !
        savedOption = StatsManager.Instance.GetInt("SFX");
        SourceSFX.loop = true;
        SourceSFX.playOnAwake = false;
		SourceSFX2.loop = true;
        SourceSFX2.playOnAwake = false;
		if(savedOption == 0)
		{
			// default to full volume
			SourceSFX.volume = 1f;
			SourceSFX2.volume = 1f;
		}
		else if(gui_DJ && gui_DJ.sfxButton)
		{
			// toggle off the sounds effects (force first time o.O)
			gui_DJ.sfxButton.SendMessage("OnClick");
		}
		
		// Voice/Vox Initialization !
        savedOption = StatsManager.Instance.GetInt("VOX");
        SourceVOX.loop = true;
        SourceVOX.playOnAwake = false;
		if(savedOption == 0)
		{
			// default to full volume
			SourceVOX.volume = 1f;
		}
		else if(gui_DJ && gui_DJ.voiceButton)
		{
			// toggle off the voice (force first time o.O)
			gui_DJ.voiceButton.SendMessage("OnClick");
		}
		
		// live under the truck
		transform.parent = GameManager.TruckObj.transform;

        // Baseline pitches are read once here. SlowMoPitch multiplies them, so a factor of 0.5 on
        // a baseline of 1 gives 0.5, and a factor of 1 restores the baseline.
        SFXPitch = SourceSFX.pitch;
        BGMPitch = SourceBGM.pitch;
	}
	
	/// <summary>
	/// Turning music back on sets 0.5, while a start with a saved 0 uses 0.25.
	/// </summary>
	public static void ToggleBGM()
	{
		if(SourceBGM.volume > 0f)
		{
			SourceBGM.volume = 0f;
			StatsManager.Instance.SaveInt("BGM", 1);
		}
		else
		{
			SourceBGM.volume = 0.5f;
			StatsManager.Instance.SaveInt("BGM", 0);
		}
	}
	
	public static void ToggleSFX()
	{
		// Only SourceSFX decides the direction, but both effect sources and NGUITools.soundVolume
		// get the same value.
		if(SourceSFX.volume > 0f)
		{
			float vol;
			vol=0f; SourceSFX2.volume = vol;
			SourceSFX.volume = vol;
			NGUITools.soundVolume = vol;
			
			StatsManager.Instance.SaveInt("SFX", 1);
		}
		else
		{
			float vol;
			vol=1f; SourceSFX2.volume = vol;
			SourceSFX.volume = vol;
			NGUITools.soundVolume = vol;

			StatsManager.Instance.SaveInt("SFX", 0);
		}
	}
	
	public static void ToggleVOX()
	{
		if(SourceVOX.volume > 0f)
		{
			SourceVOX.volume = 0f;
			StatsManager.Instance.SaveInt("VOX", 1);
		}
		else
		{
			SourceVOX.volume = 1f;
			StatsManager.Instance.SaveInt("VOX", 0);
		}
	}
	
	public static void PlayBGM(AudioClip _clip, bool _loop=true)
	{
		// Muted only blocks new plays; sources already looping keep going.
		if(Muted)
			return;
		
		// Looping playback stops the current music and swaps the clip. The non-looping path uses
		// PlayOneShot, which plays over the running music without replacing its clip.
		if(_loop)
		{
			SourceBGM.Stop();
			SourceBGM.clip = _clip;
			SourceBGM.Play();
		}
		else
			SourceBGM.PlayOneShot(_clip);
	}
	
	public static void PlaySFX(AudioClip _clip, bool _loop=false)
	{
		if(Muted)
			return;
		
		// Looping works because Initialize set loop on this source; the clip repeats until
		// StopSFXLoop runs or another looping clip replaces it.
		if(_loop)
		{
			SourceSFX.clip = _clip;
			SourceSFX.Play();
		}
		else
			SourceSFX.PlayOneShot(_clip);
	}
	
	public static void PlaySFX2(AudioClip _clip, bool _loop=false)
	{
		if(Muted)
			return;
		
		if(_loop)
		{
			SourceSFX2.clip = _clip;
			SourceSFX2.Play();
		}
		else
			SourceSFX2.PlayOneShot(_clip);
	}
	
	public static void PlayVOX(AudioClip _clip, bool _loop=false)
	{
		if(Muted)
			return;
		
		if(_loop)
		{
			SourceVOX.clip = _clip;
			SourceVOX.PlayOneShot(_clip);
		}
		else
			SourceVOX.PlayOneShot(_clip);
	}
	
	public static void StopSFXLoop()
	{
		SourceSFX.Stop();
		SourceSFX2.Stop();
	}
	
	/// <summary>
	/// Both volume steps act only while music is audible, so they never switch muted music back on.
	/// </summary>
	public static void BGMVolumeUp()
	{
		if(SourceBGM.volume > 0f)
			SourceBGM.volume = 0.5f;
	}
	
	public static void BGMVolumeDown()
	{
		if(SourceBGM.volume > 0f)
			SourceBGM.volume = 0.25f;
	}
	
	/// <summary>
	/// Only the music and first effect sources follow slow motion; SFX2 and voice keep their pitch.
	/// </summary>
	public static void SlowMoPitch(float _pitch)
	{
		SourceBGM.pitch = _pitch*BGMPitch;
		SourceSFX.pitch = _pitch*SFXPitch;
	}
	
	/// <summary>
	/// Mute leaves volumes and saved settings untouched.
	/// </summary>
	public static void Mute()
	{
		Instance.muted = true;
	}
	
	public static void Unmute()
	{
		Instance.muted = false;
	}
}
