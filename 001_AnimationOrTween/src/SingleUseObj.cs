/*
 * Component data naming a single-use kind and its collection sound.
 */
using UnityEngine;

public class SingleUseObj : MonoBehaviour {
	public SingleUse.Type type;
	public AudioClip AUDIO_CollectSingleUse;
}
