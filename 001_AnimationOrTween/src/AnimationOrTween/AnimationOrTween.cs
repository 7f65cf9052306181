using UnityEngine;

/// <summary>
/// These names are kept as they are so that
/// the scripts that reference these enums can find them.
/// </summary>
namespace AnimationOrTween
{
	/// <summary>
	/// Whether the target will be enabled before the animation plays.
	/// </summary>
	public enum EnableCondition
	{
		/// <summary>
		/// The values are powers of two, which allows flag-style checks.
		/// </summary>
		DoNothing 		=    0,
		EnableThenPlay	=(1 << 0),  // 1
	}

	/// <summary>
	/// Direction the animation should play. The 'Toggle' option will reverse the animation if it was already playing in the forward direction.
	/// </summary>
	public enum Direction
	{
		/// <summary>
		/// The numeric values are kept as they are so that saved inspector settings map to the same
		/// options.
		/// </summary>
		Reverse = -1,
		Toggle  =  0,
		Forward =  1
	}

	/// <summary>
	/// Whether a finished animation will also disable some objects.
	/// </summary>
	public enum DisableCondition
	{
		/// <summary>
		/// The sign matches Direction: -1 after a reverse play and 1 after a forward play.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable        =  0,
		DisableAfterForward =  1
	}

	/// <summary>
	/// An animation can be triggered in different ways.
	/// </summary>
	public enum Trigger
	{
		/// <summary>
		/// These are stored as integers in serialized components, so the values must not be
		/// renumbered.
		/// </summary>
		OnClick        =  0,
		OnHover        =  1,
		OnPress        =  2,
		OnHoverTrue    =  3,
		OnHoverFalse   =  4,
		OnPressTrue    =  5,
		OnPressFalse   =  6,
		OnActivate     =  7,
		OnActivateTrue =  8,
		OnActivateFalse=  9,
		OnDoubleClick  = 10,
		OnSelect       = 11,
		OnSelectTrue   = 12,
		OnSelectFalse  = 13
	}
}
