/*
 * Fires SendMessage calls in a chain. OnClick stops every messenger and arms the first. Update
 * runs only while GameManager.IsPlayingGame; it ticks each waiting messenger until its timer
 * finishes and it sends functionName to its recipient. A messenger that has sent and is no longer
 * waiting then arms the one after it, so each delay counts from the previous send rather than from
 * the click.
 */
using UnityEngine;

/// <summary>
/// Sends messages to recipients one by one.
/// The timer goes off and the recipient on that delay interval gets triggered
/// all triggered messages can be stopped by calling .Stop();
/// </summary>
public class SequentialMessenger : MonoBehaviour {
	
	[System.Serializable]
	public class Messenger {
		public GameObject recipient;
		public string functionName;
		public float delay;
		
		private EggTimer timer;
		private bool isSent;
		
		public Messenger() {
			timer = new EggTimer();
			isSent = false;
		}
		
		public bool IsWaiting {
			get {
				return timer.Ticking;
			}
		}
		
		public bool IsSent {
			get {
				return isSent;
			}
		}
		
		public void Trigger() {
			timer.Set(delay);
			isSent = false;
		}
		
		public void Stop() {
			timer.Stop();
			isSent = false;
		}
		
		public void Update() {
			timer.Update();
			
			if(timer.JustFinished) {
				recipient.SendMessage(functionName);
				isSent = true;
			}
		}
	}
	
	[SerializeField]
	public Messenger[] messengers;
	
	public void OnClick() {
		foreach(Messenger messenger in messengers) {
			messenger.Stop();
		}
		
		if(messengers.Length > 0)
			messengers[0].Trigger();
	}
	
	void Update () {
		if (!GameManager.IsPlayingGame)
			return;

		for(int i = 0; i < messengers.Length; i++) {
			Messenger thisMessenger = messengers[i];
			
			if(thisMessenger.IsWaiting) {
				thisMessenger.Update();
			}
			else {
				if(i + 1 < messengers.Length) {
					Messenger nextMessenger = messengers[i + 1];
					
					// Requiring the next one to be unsent and idle keeps a finished chain from
					// restarting every frame.
					if(thisMessenger.IsSent && !nextMessenger.IsSent && !nextMessenger.IsWaiting)
						nextMessenger.Trigger();
				}
			}
		}
	}
	
	public void Stop() {
		foreach(Messenger messenger in messengers) {
			messenger.Stop();
		}
	}
}
