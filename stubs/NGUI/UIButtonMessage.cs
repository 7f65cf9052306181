// Stand-in for NGUI's UIButtonMessage: on a click it sends functionName to target, or to its own object when target is not set.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject go = (target != null) ? target : gameObject;
		go.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}
}
