/*
 * Shows this object's hierarchy for duration seconds: Activate restarts it off-then-on and arms
 * the timer, and Update hides it once timer.JustFinished is true.
 */
using UnityEngine;

public class ActivationManager : MonoBehaviour
{
    public float duration;
    private EggTimer timer = new EggTimer();

    void Update()
    {
        timer.Update();
        if(timer.JustFinished)
        {
            gameObject.SetActiveRecursively(false);
        }
    }

    public void Activate()
    {
        if(gameObject.active)
        {
            gameObject.SetActiveRecursively(false);
        }
        
        gameObject.SetActiveRecursively(true);
        timer.Set(duration);
    }
}
