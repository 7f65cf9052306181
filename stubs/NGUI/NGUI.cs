// Stand-in for NGUI's widgets, panel, alpha tween and NGUITools, with only what the game's scripts use.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIInput : MonoBehaviour
{
	public string text = "";
}

public class UIPanel : MonoBehaviour
{
}

public class TweenAlpha : MonoBehaviour
{
}

static public class NGUITools
{
	static public float soundVolume = 1f;
}
