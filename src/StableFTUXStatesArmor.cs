/*
 * Runs the armor activity's context and tray state. From StableView, the context sends
 * return-from-purchase back to the previous state; for teach-activity it also saves armor as
 * complete and records telemetry before switching. From other senders, force-finish ends the
 * activity and any other id becomes the state. On a data-panel notice, the tray state scrolls to
 * the first unpurchased armor and marks the count reached, so the next inactive notice shows the
 * fairy and hint.
 */
using UnityEngine;

using TelraTia.Voiceovers.VoiceoverResources;
using System;

public class ActivityArmorFtuxContext : ActivityFtuxContext
{
	public override void OnNotify(ISubject subject, object args)
	{
		if (args is eStableFtuxStateId && m_isActive)
		{
			m_CurrentGameState = (eStableFtuxStateId)args;
			if (subject is StableView)
			{
				if (m_CurrentGameState == eStableFtuxStateId.RETURN_FROM_PURCHASE_NO_ITEM)
				{
					SetCurrentState(m_PreviousStateId);
				}
				else
				{
					if (m_CurrentGameState == eStableFtuxStateId.TEACH_ACTIVITY)
					{
						SaveManager.Instance.ArmorFtuxComplete = true;
						Telemetry.StableFTUX_Completed(name.Replace("Context", string.Empty));
					}
					SetCurrentState((string)m_CurrentGameState);
				}
			}
			else if (m_CurrentGameState == eStableFtuxStateId.FORCE_FINISH_ACTIVITY_FTUX)
			{
				// The state ends first, then the parent context is reset, and deactivating makes
				// later notices do nothing.
				SetCurrentState(null);
				(StableFtuxContext.CurrentState as StableFtuxState).SetStableContextToNoneState();
				isActive = false;
			}
			else
			{
				SetCurrentState((string)m_CurrentGameState);
			}
		}
	}
}

public class ActivityArmorTapTrayItemState : ActivityTapTrayItemState
{
	public override void OnNotify(ISubject subject, object args)
	{
		if (m_ActivityFtuxContext.CurrentState == this && args is string && subject is StableItemManager)
		{
			if (((string)args).CompareTo("Data_Panel_Show") == 0)
			{
				OnScrollToNonPurchaseFinished();
				// Returning here keeps this notice out of the base class's count.
				return;
			}
		}
		
		base.OnNotify(subject, args);
	}

	protected void OnScrollToNonPurchaseFinished()
	{
		ScrollToFirstLockedArmor();

		// skip this check
		m_CurrentNumberOfScrollFinisedCalls = m_NumberOfScrollFinisedCallsToActiviate;
	}

	void ScrollToFirstLockedArmor()
	{
		var componets = m_ScrollItemController.ScrollData.m_ComponentList;
		// Stops at the first unpurchased item; if every item is purchased, nothing scrolls. Every
		// component must be a StableBaseTrayItem.
		for (int i = 0; i < componets.Count; ++i)
		{
			if(!((componets[i] as StableBaseTrayItem).Purchased))
			{
				int index =  m_ScrollItemController.GetItemIndexByScrollDataItem(componets[i]);
				m_ScrollItemController.ScrollTo(1000, index);
				break;
			}
		}
	}
}
