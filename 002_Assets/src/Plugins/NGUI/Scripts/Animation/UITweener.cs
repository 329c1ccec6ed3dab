using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Play mode of the tweener.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	public enum Trigger {
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		/// <summary>
		/// Has no effect when the script is disabled.
		/// </summary>
		OnActivate,
		/// <summary>
		/// Has no effect when the script is disabled.
		/// </summary>
		OnActivateTrue,
		/// <summary>
		/// Has no effect when the script is disabled.
		/// </summary>
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
	
	/// <summary>
	/// Condition for when the animation should be disabled.
	/// </summary>

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Condition for when the animation should be disabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}
}
