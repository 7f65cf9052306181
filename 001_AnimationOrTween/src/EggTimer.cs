using UnityEngine;

public class EggTimer {
	private bool ticking = false;
	public bool Ticking {
		get { return ticking; }
	}

	private float timeLeft = 0;
	public float TimeLeft {
		get { return timeLeft; }
	}

	private bool justFinished = false;
	public bool JustFinished {
		get { return justFinished; }
	}

	private float max = 0;
	public float Max {
		get { return max; }
		set { max = value; }
	}

	private bool justMaxedOut = false;
	public bool JustMaxedOut {
		get { return justMaxedOut; }
	}

	public void Set(float duration) {
		Set(duration, duration);
	}

	public void Set(float start, float maxTime) {
		// Set the max time
		max = maxTime;
		
		// Set the start time
		timeLeft = Mathf.Min(start, maxTime);

		ticking = true;
		justFinished = false;
		justMaxedOut = false;
	}

	public void Update() {
		bool wasTicking = ticking;

		// Make the egg timer count down
		if (ticking) {
			timeLeft -= Time.deltaTime;
			// JustMaxedOut lasts until the next ticking Update.
			justMaxedOut = false;

			if (timeLeft <= 0) {
				Stop();
			}
		}

		// True only for the Update in which ticking ended. Stop() called directly leaves it false.
		justFinished = wasTicking && !ticking;
	}

	public void AddTime(float time) {
		// Add time to the timer
		timeLeft += time;

		// Adding time to a stopped timer restarts it if the result is positive.
		if (timeLeft > 0) {
			ticking = true;
			justFinished = false;
		}

		// Make sure we haven't gone over our max amount.
		if (timeLeft >= max) {
			timeLeft = max;
			justMaxedOut = true;
		}
	}

	public void Stop() {
		timeLeft = 0f;
		ticking = false;
	}
}
