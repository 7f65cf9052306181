using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    public Animation animationObj;
    private float startTime;
    private float delay;
    private bool pending;

    public void Play(float delayedBy)
    {
        startTime = Time.time;
        delay = delayedBy;
        pending = true;
    }

    void Update()
    {
        // Plays once per Play call, on the first frame after the delay passes.
        if (pending && animationObj != null && animationObj.animation != null && Time.time - startTime >= delay)
        {
            pending = false;
            animationObj.animation.Play();
        }
    }

}
