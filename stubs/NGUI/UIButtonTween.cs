// Stand-in for NGUI's UIButtonTween: on its trigger it shows or hides tweenTarget; with no renderer the tween ends at once.
using UnityEngine;
using AnimationOrTween;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;

	// Direction of the last toggle play; the first toggle plays forward.
	Direction mLastToggle = Direction.Reverse;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Play();
	}

	void Play()
	{
		GameObject go = (tweenTarget != null) ? tweenTarget : gameObject;

		if (!go.active)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			go.SetActiveRecursively(true);
		}

		Direction dir = playDirection;

		if (dir == Direction.Toggle)
		{
			dir = (mLastToggle == Direction.Forward) ? Direction.Reverse : Direction.Forward;
			mLastToggle = dir;
		}

		// The tween is finished as soon as it starts, so its end condition applies now.
		if ((int)disableWhenFinished == (int)dir) go.SetActiveRecursively(false);
	}
}
