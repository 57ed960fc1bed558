/*
 * Chooses which FTUX state to show as a brush hint: ITEM_IN_TRAY while the brush controller holds
 * no item, and TEACH_ACTIVITY once it does.
 */
using UnityEngine;

public class BrushHintManager : ActivityHintManager
{
	#region Inspector Variables
	[SerializeField] protected BrushGameController m_BrushGameController = null;
	#endregion

	#region Overrides
	public override void PlayCorrectHint()
	{
		if(!m_BrushGameController.HasItem)
		{
			m_Context.SetCurrentState(eStableFtuxStateId.ITEM_IN_TRAY);
		}
		else
		{
			m_Context.SetCurrentState(eStableFtuxStateId.TEACH_ACTIVITY);
		}

		base.PlayCorrectHint();
	}

	/// <summary>
	/// Hints stay allowed until the brush game ends; after that the base answer, false, applies.
	/// </summary>
	public override bool CanPlayCorrectHint()
	{
		bool canPlay = true;
		if(!m_BrushGameController.GameEnd)
		{
			canPlay = true;
		}
		else
		{
			canPlay = base.CanPlayCorrectHint();
		}

		return canPlay;
	}
	#endregion
}
