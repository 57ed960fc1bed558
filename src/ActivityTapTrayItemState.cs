/*
 * Teaches tapping the selected tray item: once the tray settles it points the fairy at that item,
 * shows a pulse tap hint and plays the VO. It counts inactive notices from StableItemManager; when
 * the count reaches m_NumberOfScrollFinisedCallsToActiviate, the first such notice runs
 * OnAutoScrollDone and later ones only show the fairy and hint again. Drag notices hide both. The
 * hint loops: when it finishes, a 2-second timer starts and then replays it.
 */
using UnityEngine;


using System;

public class ActivityTapTrayItemState : ActivityFtuxState
{
	#region Tray Controlls
	[SerializeField] protected StableScrollItemController m_ScrollItemController;
	#endregion
	[SerializeField] protected PulseTapHint m_PulseTapHint;
	[SerializeField] protected bool m_WaitForPanels = true;
	protected int m_CurrentNumberOfScrollFinisedCalls;
	protected int m_NumberOfScrollFinisedCallsToActiviate = 2;
	Vector3 m_OffsetFairyGuide = new Vector3(100.0f,0.0f,-40.0f);
	Vector3 m_OffsetHint = new Vector3(0.0f,0.0f,-10.0f);
	#region Timer
	protected const float WAIT_TIME_HINT = 2.0f;
	Timer m_WaitTimer = new Timer(WAIT_TIME_HINT);
	#endregion

	bool m_TrayAutoScrollStopped;

	public override void OnBegin ()
	{
		base.OnBegin ();

		// Coming back from purchase or teach-activity, or with m_WaitForPanels off, there is no
		// tray scroll to wait for, so setup happens at once.
		if (m_ActivityFtuxContext.PreviousStateId == (string)eStableFtuxStateId.PURCHASE_ITEM || !m_WaitForPanels || m_ActivityFtuxContext.PreviousStateId == (string)eStableFtuxStateId.TEACH_ACTIVITY)
		{
			OnAutoScrollDone();
		}
	}

	public override void UpdateState ()
	{
		m_WaitTimer.Update();
	}

	public override void StartEndingSequence(Action onDone = null)
	{
		base.StartEndingSequence(onDone);
		
		m_WaitTimer.Stop();

		// Unhooking here keeps the next SetUpFairyAndHint from stacking a second set of handlers.
		m_PulseTapHint.OnDoneDelegate-= StartTimerForHint;
		m_WaitTimer.m_OnDone -= PlayHint;
		m_PulseTapHint.StopHint();
		m_PulseTapHint.gameObject.SetActive(false);
	}

	public override void OnNotify(ISubject subject, object args)
	{
		if (m_ActivityFtuxContext.CurrentState == this && args is string && subject is StableItemManager)
		{
			if (((string)args).CompareTo("User_Active_Drag") == 0 || ((string)args).CompareTo("User_Active_Drag_Scroller") == 0)
			{
				RemoveFairyAndHint();
			}
			else if (((string)args).CompareTo("User_Inactive") == 0 || ((string)args).CompareTo("User_Inactive_Scroller") == 0)
			{
				// With the default of 2: the first inactive notice only counts, and shows the
				// fairy at once if m_WaitForPanels is off; the second runs OnAutoScrollDone once;
				// every later one just shows the fairy and hint again.
				++m_CurrentNumberOfScrollFinisedCalls;
                if (m_CurrentNumberOfScrollFinisedCalls >= m_NumberOfScrollFinisedCallsToActiviate)
                {
                    if (!m_TrayAutoScrollStopped)
                    {
                        OnAutoScrollDone();
                        m_TrayAutoScrollStopped = true;
                    }
                    else
                    {
                        SetUpFairyAndHint();
                    }
                }
				else if (!m_WaitForPanels)
				{
					SetUpFairyAndHint();
				}
			}
		}

		// The base handling runs for every notice, whether or not it matched above.
		base.OnNotify(subject, args);
	}

	public override void Reset()
	{
		// m_TrayAutoScrollStopped is left as it is, so after a Reset that follows a completed
		// scroll, reaching the count shows the hint again without replaying the VO.
		m_CurrentNumberOfScrollFinisedCalls = 0;
		base.Reset();
    }

	protected virtual void OnAutoScrollDone()
	{
		SetUpFairyAndHint();
		PlayVo();
	}

	void StartTimerForHint()
	{
		m_WaitTimer.StartTime = WAIT_TIME_HINT;
		m_WaitTimer.Start();
	}

	void PlayHint()
	{
		m_PulseTapHint.gameObject.SetActive(true);
		m_PulseTapHint.StartHint();
	}

	void RemoveFairyAndHint()
	{
		m_PulseTapHint.StopHint();
		m_PulseTapHint.gameObject.SetActive(false);
		m_ActivityFtuxContext.FairyGuide.FairyGuideFadeOut(null, true);
		m_WaitTimer.Stop();
		// Clearing the whole delegate drops PlayHint so a pending timer cannot bring the hint
		// back; SetUpFairyAndHint adds it again.
		m_WaitTimer.m_OnDone = null;
	}

	void SetUpFairyAndHint()
	{
		if (m_ScrollItemController != null)
		{
			// Nothing is shown if there is no controller or no selected item.
			ScrollDataItem item = m_ScrollItemController.GetSelectedComponent();
			
			if (item != null)
			{
				// The hint sits 10 units toward the camera from the item; the fairy sits 100 to
				// its right and 40 toward the camera, pointing left.
				m_PulseTapHint.transform.position = item.m_ToBeDisplayed.transform.position + m_OffsetHint;
				if (m_ActivityFtuxContext.FairyGuide != null)
				{
					m_ActivityFtuxContext.FairyGuide.PlayPointAt(item.m_ToBeDisplayed.transform.position+ m_OffsetFairyGuide, FairyGuideContext.ePointDirection.LEFT);
				}
				m_PulseTapHint.OnDoneDelegate += StartTimerForHint;
				m_WaitTimer.m_OnDone += PlayHint;
				PlayHint();
			}
		}
	}
}
