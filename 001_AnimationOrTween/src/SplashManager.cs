/*
 * Plays splash screens one after another and then removes them. Whenever the EggTimer is not
 * ticking, Update sends OnClick to the next screen's tween and waits duration. After the last
 * screen it waits fadeDuration, then destroys every screen and itself. Null entries are skipped
 * but still take a duration slot.
 */
using UnityEngine;

public class SplashManager : MonoBehaviour
{
    public UIButtonTween[] splashScreens;
    public float duration;
    public float fadeDuration;

    int index;
    EggTimer timer;
    bool lastFade;

    void Start()
    {
        index = 0;
        timer = new EggTimer();
    }
	
	void Update ()
    {
        timer.Update();

        if (timer.Ticking)
            return;

        if (lastFade)
        {
            foreach (var item in splashScreens)
            {
                if (item != null)
                    DestroyObject(item.gameObject);
            }
            DestroyObject(gameObject);
            return;
        }

        if (index == splashScreens.Length)
        {
            lastFade = true;
            timer.Set(fadeDuration);
            return;
        }

        UIButtonTween current = splashScreens[index];
        if (current != null)
        {
            splashScreens[index].SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }

        timer.Set(duration);
        index++;
    }
}
