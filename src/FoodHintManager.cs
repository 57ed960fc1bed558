/*
 * Chooses the food FTUX hint state: TEACH_ACTIVITY when the food controller already has an item,
 * and ITEM_IN_TRAY when it does not.
 */
using UnityEngine;

public class FoodHintManager : ActivityHintManager
{
	#region Inspector Variables
	[SerializeField] protected FoodGameController m_FoodGameController = null;
	#endregion

	#region Overrides
	public override void PlayCorrectHint()
	{
		if (m_FoodGameController.HasItem)
		{
			m_Context.SetCurrentState(eStableFtuxStateId.TEACH_ACTIVITY);
		}
		else
		{
			m_Context.SetCurrentState(eStableFtuxStateId.ITEM_IN_TRAY);
		}

		base.PlayCorrectHint();
	}

	/// <summary>
	/// Hints are allowed while the character is not full; once it is full, the base answer, false,
	/// applies.
	/// </summary>
	public override bool CanPlayCorrectHint()
	{
		bool canPlay = true;
		if (!m_FoodGameController.IsCharacterFull)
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
