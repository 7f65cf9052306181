/*
 * Component data linking a prefab to its power-up kind and sounds.
 */
using UnityEngine;

public class PowerUpObj : MonoBehaviour {
	public PowerUp.Type type;
	public AudioClip AUDIO_UsePowerup;
	public AudioClip AUDIO_CollectPowerup;
}
