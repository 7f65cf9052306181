/*
 * Shows and hides a timed pop-up of single-use item buttons by sending OnClick to tween
 * components, and tracks whether it is up. PopUp and PopUpToolKit bring the selector in and start
 * an EggTimer for duration. Update polls that timer while the selector is up and calls Dismiss
 * when it runs out; if death is waiting on a tool kit, running out also counts as declining it.
 * Choosing a button activates its item, lowers its count and has the store refresh and save that
 * count.
 */
using UnityEngine;

public class SingleUseSelector : MonoBehaviour
{
    public float duration;
    EggTimer timer;
    public UIButtonTween bringIn;
    public UIButtonTween dismiss;
    RenderHandler renderHandler;
    bool isUp;
    public bool IsUp { get { return isUp; } }

    public SingleUseButton[] buttons;

    void Start()
    {
        // Registers itself on GameManager so other code can call PopUp, PopUpToolKit and IsUp.
        GameManager.SingleUseSelectorObj = this;
        timer = new EggTimer();
        renderHandler = GetComponent<RenderHandler>();
    }

    public void PopUp()
    {
        // With nothing selectable the selector stays hidden rather than popping up empty.
        if (SingleUseManager.HaveOneSelectable)
        {
            BringInSelector();
            BringInButtons();
        }
        else if (renderHandler != null)
        {
            renderHandler.RenderDisable();
        }
    }

    public void PopUpToolKit()
    {
        var item = SingleUseManager.SingleUseItems[SingleUse.Type.TOOL_KIT];
        // A tool kit from a pick-up is used at once without showing the selector, and the flag is
        // cleared so it applies only once.
        if (SingleUseManager.ToolKitReadyFromPickUp)
        {
            SingleUseManager.ActivateSingleUsePickUp(SingleUse.Type.TOOL_KIT);
            SingleUseManager.ToolKitReadyFromPickUp = false;
        }
        else if (item.IsAvailable)
        {
            BringInSelector();
            SingleUseButton toolKit = buttons[2]; //This is the Tool Kit button
            toolKit.Update();
            // Only this button is brought in, so the player sees just the tool kit choice.
            toolKit.bringIn.SendMessage("OnClick");
        }
        else
        {
            // With no pick-up tool kit and none available, rendering is turned off and the pending
            // tool kit is rejected straight away.
            if(renderHandler != null)
                renderHandler.RenderDisable();
            GameManager.RejectToolKit();
        }
    }

    void BringInSelector()
    {
        if (renderHandler != null)
            renderHandler.RenderEnable();
        bringIn.SendMessage("OnClick");
        isUp = true;
        // Starts the auto-dismiss countdown that Update polls while isUp is set.
        timer.Set(duration);
    }

    public void Dismiss()
    {
        timer.Stop();
        dismiss.SendMessage("OnClick");
        isUp = false;

        DismissButtons();
    }

    void BringInButtons()
    {
        foreach (SingleUseButton button in buttons)
        {
            button.Update();
            // ContainsKey skips button types missing from SingleUseItems; of the rest, only items
            // selectable at start slide in.
            if (SingleUseManager.SingleUseItems.ContainsKey(button.type) && SingleUseManager.SingleUseItems[button.type].IsSelectableOnStart)
            {
                button.bringIn.SendMessage("OnClick");
            }
        }
    }

    void DismissButtons()
    {
        foreach (SingleUseButton button in buttons)
        {
            button.Update();
            if (SingleUseManager.SingleUseItems.ContainsKey(button.type))
            {
                button.dismiss.SendMessage("OnClick");
            }
        }
    }
	
	void Update ()
	{
        // isUp gates the timer, so a selector that is already dismissed is not dismissed again.
        if (!IsUp)
            return;

        timer.Update();

        if (!timer.Ticking)
        {
            Dismiss();
            // Letting the timer run out while death waits on a tool kit is treated as refusing it.
            if(GameManager.CurrFrameState == GameManager.GameState.DEATH_PENDING_TOOL_KIT)
            {
                GameManager.RejectToolKit();
            }
        }
	}

    public void SelectSingleUse1()
    {
        ActivateSingleUse(0);
    }

    public void SelectSingleUse2()
    {
        ActivateSingleUse(1);
    }

    public void SelectSingleUse3()
    {
        ActivateSingleUse(2);
    }

    public void ActivateSingleUse(int index)
    {
        // index must line up in both buttons and SingleUseIndexToType; SelectSingleUse1 to 3 pass
        // 0 to 2.
        SingleUseButton button = buttons[index];
        SingleUse.Type type = SingleUseManager.SingleUseIndexToType[index];
        SingleUse item = SingleUseManager.SingleUseItems[type];

        item.Activate();
        UseSingleUse(button, type);
        button.dismiss.SendMessage("OnClick");
        
        // The whole selector closes only when no other item is selectable; otherwise the remaining
        // buttons stay up until the timer ends.
        if(!SingleUseManager.HaveOneSelectable)
            Dismiss();
    }

    void UseSingleUse(SingleUseButton button, SingleUse.Type type)
    {
        SingleUse item = SingleUseManager.SingleUseItems[type];
        // Lowers the stored count, refreshes this button's label, then has the store update and
        // save its own label for the type.
        item.Count--;
        button.Update();

        GameManager.StoreGUIObj.UpdateSingleUseCount(type);
    }

    [System.Serializable]
    public class SingleUseButton
    {
        public UIButtonTween bringIn;
        public UIButtonTween dismiss;
        public UILabel countLabel;
        public SingleUse.Type type;

        public void Update()
        {
            if (SingleUseManager.SingleUseItems.ContainsKey(type))
            {
                int count = SingleUseManager.SingleUseItems[type].Count;
                // N0 adds group separators and no decimals, so a count of 1200 shows as 1,200x
                // with comma grouping.
                countLabel.text = count.ToString("N0") + "x";
            }
        }
    }
}
