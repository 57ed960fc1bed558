/*
 * Runs the decor activity's tutorial: it reacts to notifications by switching tutorial states and
 * remembers the sticker it was last told about. From StableView only two notices act:
 * return-from-purchase goes back to the previous state, and purchase switches to it. From other
 * senders, item-in-tray ends the activity once the decor tutorial is saved as complete, and any id
 * other than teach-activity becomes the new state. DecorationStickerOnStageManager notices carry
 * an array of [state id, sticker].
 */
using UnityEngine;

// - ActivityDecorFtuxContext -
public class ActivityDecorFtuxContext : ActivityFtuxContext
{
	#region Colliders
	protected Collider m_Collider;
	protected Collider2D m_Collider2d;
	protected GameObject m_CurrentSticker;
	#endregion

	public Bounds CurrentStickerBounds
	{
		get
		{
			if (m_Collider != null)
			{
				return m_Collider.bounds;
			}
			
			// Precondition: a sticker with a 3D or 2D collider must already have arrived through
			// OnNotify.
			return m_Collider2d.bounds;
		}
	}

	public GameObject CurrentSticker
	{
		get
		{
			return m_CurrentSticker;
		}
	}
	
	public override void OnNotify(ISubject subject, object args)
	{
		if ((args is eStableFtuxStateId) && m_isActive)
		{
			m_CurrentGameState = (eStableFtuxStateId)args;
			if (subject is StableView)
			{
				if (m_CurrentGameState == eStableFtuxStateId.RETURN_FROM_PURCHASE_NO_ITEM)
				{
					SetCurrentState(m_PreviousStateId);
				}
				else if (m_CurrentGameState == eStableFtuxStateId.PURCHASE_ITEM)
				{
					SetCurrentState((string)m_CurrentGameState);
				}
			}
			else if (CurrentGameState == eStableFtuxStateId.ITEM_IN_TRAY && SaveManager.Instance.DecorFtuxComplete)
			{
				NextActivityFtux();
			}
			else if (CurrentGameState != eStableFtuxStateId.TEACH_ACTIVITY)
			{
				SetCurrentState((string)m_CurrentGameState);
			}
		}
		else if (args is object[] && subject is DecorationStickerOnStageManager && m_isActive)
		{
			// Index 0 holds the state id and index 1 the sticker; the colliders are looked up once
			// here so CurrentStickerBounds need not search again.
			var arguemnts = args as object[];
			m_CurrentSticker = (GameObject)arguemnts[1];
			m_Collider = m_CurrentSticker.GetComponentInChildren<Collider>();
			m_Collider2d = m_CurrentSticker.GetComponentInChildren<Collider2D>();
			m_CurrentGameState = (eStableFtuxStateId)arguemnts[0];
			SetCurrentState((string)m_CurrentGameState);
		}
	}

	// - NextActivityFtux -
	public void NextActivityFtux()
	{
		(m_FtuxContext.CurrentState as StableFtuxState).SetStableContextToNoneState();
		// The parent context is reset first, then the current state ends with no successor, and
		// clearing m_isActive makes later notifications do nothing.
		SetCurrentState(null);
		m_isActive = false;
	}
}
