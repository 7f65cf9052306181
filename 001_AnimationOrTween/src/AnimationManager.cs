using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    public Animation animationObj;
    private float startTime;
    private float delay;

    public void Play(float delayedBy)
    {
        startTime = Time.time;
        delay = delayedBy;
    }

    void Update()
    {
        // Plays every frame once the delay passes; before any Play call, delay is zero.
        if (animationObj != null && animationObj.animation != null && Time.time - startTime >= delay)
        {
            animationObj.animation.Play();
        }
    }

}
