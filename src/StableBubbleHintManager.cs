/*
 * Schedules recurring hint bubbles that suggest feeding or brushing a stable character while its
 * appetite or cleanliness is below 1. SetTimer picks food or brush and arms the shared timer with
 * ShowFood or ShowBrush. Each Show passes SetTimer back to the bubble as its done callback, so a
 * finished hint schedules the next one. OnNotify reacts to activity changes, drag strings and FTUX
 * states, and the stat fields are refreshed from StableDataManager on each notification and before
 * each show. Initialize sets the character, but nothing is scheduled until StartBubbleHints sets
 * the active flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class StableBubbleHintManager : Observer
{
	#region Consts
	private const float BASE_TIME = 15;
	private const float FOOD_TIMER_SUBTRACTION = 2;
	private const float BRUSH_TIMER_SUBTRACTION = 5;
	private const float BRUSH_MIDDLE_LIMIT = .41f;
	#endregion

	#region Inspector Variables
	[SerializeField] protected Transform m_HintLocationNoZoom = null;
	[SerializeField] protected Transform m_HintLocationZoom = null;
	[SerializeField] protected BubbleHint m_BubbleHint = null;
	[SerializeField] protected BrushScollData m_BrushScrollData = null;
	[SerializeField] protected ScrollData m_FoodhScrollData = null;
	[SerializeField] protected int m_FoodAnchorIndex = 0;
	[SerializeField] protected int m_BrushAnchorIndex = 1;
	#endregion

	#region Member Variables
	/// <summary>
	/// Maps appetite thresholds to wait seconds. SetFoodTimer takes the first key the appetite
	/// exceeds, and key 0 catches everything else.
	/// </summary>
	private Dictionary<float, float> m_FoodTimerTimesDictionary = new Dictionary<float, float>()
	{
		{.9f,BASE_TIME},
		{.8f,12f},
		{.7f,10f},
		{.5f,8f},
		{.3f,5f},
		{0f,5f}
	};
	/// <summary>
	/// Maps appetite thresholds to the suggested food. ShowFood takes the first key the appetite
	/// reaches or exceeds.
	/// </summary>
	private Dictionary<float, eFoodId> m_FoodItemsDictionary = new Dictionary<float, eFoodId>()
	{
		{.9f,eFoodId.APPLE},
		{.8f,eFoodId.CARROT},
		{.7f,eFoodId.CORN_COB},
		{.5f,eFoodId.BANANA},
		{.3f,eFoodId.WATERMELON},
		{0f,eFoodId.GOLDEN_APPLE}
	};
	private Timer m_Timer;
	private ActivityScrollableObject.eActivity m_CurrentActivity;
	/// <summary>
	/// Alternates food and brush priority: set after a food hint, cleared after a brush hint.
	/// </summary>
	private bool m_ShowedFood;
	private eCharacterId m_Character;
	private float m_Appetite;
	private float m_Cleaniness;
	private Vector3 m_HintLocation;
	private bool m_IsActive = false;
	#endregion

	public StableBubbleHintManager()
	{
		m_Timer = new Timer(0);
		m_CurrentActivity = ActivityScrollableObject.eActivity.NONE;
	}

	#region Unity Methods
	protected void Update()
	{
		m_Timer.Update();
	}
	protected override void OnDestroy()
	{
		m_Timer.m_OnDone = null;
		base.OnDestroy();
	}
	#endregion

	#region Main
	public void Initialize(eCharacterId character)
	{
		m_Character = character;
		m_Timer.IsHandlingPauseManager = true;
		m_HintLocation = m_HintLocationNoZoom.position;
		UpdateValues();
		m_FoodItemsDictionary.OrderByDescending(x => x.Key);
		m_FoodTimerTimesDictionary.OrderByDescending(x => x.Key);
	}

	public void StartBubbleHints()
	{
		m_IsActive = true;
		SetTimer();
	}

	public void StopHint()
	{
		m_Timer.Stop();
		m_BubbleHint.StopBubbleHint(true);
		m_IsActive = false;
	}
	#endregion

	#region Events
	public override void OnNotify(ISubject subject, object args)
	{
		base.OnNotify(subject, args);
		UpdateValues();

		if(args is ActivityScrollableObject.eActivity)
		{
			m_CurrentActivity =(ActivityScrollableObject.eActivity)args;
			SetHintLocation();
			if(!m_BubbleHint.IsShowing)
			{
				CheckCurrentTimer();
			}
			else
			{
				// An immediate hide leaves the bubble's callback in place, so it runs SetTimer at
				// once.
				m_BubbleHint.Hide(true);
			}
		}
		else if(args is string && m_IsActive)
		{
			OnDragUpDate((string)args);
		}
		else if(args is  eStableFtuxStateId && m_IsActive)
		{
			OnDragUpDate((eStableFtuxStateId)args, subject);
		}
	}
	#endregion

	#region Helpers
	protected void SetTimer()
	{
		if(m_IsActive)
		{
			// A stat below 1 means that need is open; with both at 1 or more, the timer stops and
			// no hint is scheduled.
			bool appetiteMod = StableDataManager.Instance.GetAppetite(m_Character) < 1;
			bool cleaninessMod = StableDataManager.Instance.GetCleanliness(m_Character) < 1;

			// Dropping the previous handler keeps exactly one show callback on the timer, which
			// CheckCurrentTimer relies on when it compares delegates.
			m_Timer.m_OnDone = null;
			if(!appetiteMod && !cleaninessMod)
			{
				m_Timer.Stop();
				return;
			}

			// If the food branch is entered but its inner test fails, control falls through to the
			// brush check. For example, on BRUSH with m_ShowedFood true, appetite 0.5, cleanliness
			// 0.8 and both FTUX steps done, the food test is false and the brush branch arms a 15
			// second timer.
			if(
				m_CurrentActivity == ActivityScrollableObject.eActivity.FOOD
			   || !m_ShowedFood
			   || !cleaninessMod
			   || !SaveManager.Instance.BrushFtuxComplete
			   )//Priority to food
			{
				if(SaveManager.Instance.FoodFtuxComplete && appetiteMod
					&& (m_CurrentActivity != ActivityScrollableObject.eActivity.BRUSH || !cleaninessMod))
				{
					SetFoodTimer();
					return;
				}
			}

			if(
				m_CurrentActivity == ActivityScrollableObject.eActivity.BRUSH
				|| m_ShowedFood
				|| !appetiteMod 
				|| !SaveManager.Instance.FoodFtuxComplete
				)//Priority to brush
			{
				if(SaveManager.Instance.BrushFtuxComplete && cleaninessMod)
				{
					SetBrushTimer();
				}
			}
		}
	}

	protected void UpdateValues()
	{
		m_Appetite = StableDataManager.Instance.GetAppetite(m_Character);
		m_Cleaniness = StableDataManager.Instance.GetCleanliness(m_Character);
	}

	protected void CheckCurrentTimer()
	{
		// Rearms the timer when the pending callback does not match the new activity: on FOOD
		// without ShowFood pending, or on BRUSH with ShowFood pending while active.
		if( (m_CurrentActivity == ActivityScrollableObject.eActivity.FOOD && m_Timer.m_OnDone != new Timer.OnDone(ShowFood))
			||(m_CurrentActivity == ActivityScrollableObject.eActivity.BRUSH && m_Timer.m_OnDone == new Timer.OnDone(ShowFood) && m_IsActive) )
		{
			m_Timer.Stop();
			SetTimer();
		}
	}

	private void SetHintLocation()
	{
		if(m_CurrentActivity == ActivityScrollableObject.eActivity.BRUSH || m_CurrentActivity == ActivityScrollableObject.eActivity.FOOD)
		{
			m_HintLocation = m_HintLocationZoom.position;
		}
		else
		{
			m_HintLocation = m_HintLocationNoZoom.position;
		}
	}

	private void OnDragUpDate(string action)
	{
		// An active drag stops the bubble and drops its callback, so no new timer is armed until a
		// later notification.
		if(action.CompareTo("User_Active_Drag") == 0)
		{
			m_BubbleHint.StopBubbleHint();
		}
		else if(action.CompareTo("User_Inactive") == 0)
		{
			if(m_CurrentActivity == ActivityScrollableObject.eActivity.BRUSH && m_Cleaniness < 1)
			{
				ShowBrush();
			}
			else
			{	SetTimer();	}
		}
	}

	private void OnDragUpDate(eStableFtuxStateId action, ISubject subject)
	{
		// Dragging an item cancels both the bubble and the pending timer.
		if(action == eStableFtuxStateId.DRAGGING_ITEM)
		{
			m_BubbleHint.StopBubbleHint(true);
			m_Timer.Stop();
		}
		else if(subject is BrushGameController)
		{
			if(m_CurrentActivity == ActivityScrollableObject.eActivity.BRUSH 
				&& m_Cleaniness < 1 && action == eStableFtuxStateId.TEACH_ACTIVITY)
			{
				ShowBrush();
			}
			else
			{
				SetTimer();
			}
		}
		else if((subject is FoodGameController) && 
			(action == eStableFtuxStateId.TEACH_ACTIVITY || action == eStableFtuxStateId.ITEM_IN_TRAY))
		{
			SetTimer();
		}
	}

	private void SetFoodTimer()
	{
		foreach (KeyValuePair<float, float> pairTime in m_FoodTimerTimesDictionary)
		{
			// The comparison is strict. With entries visited in their listed order, appetite 0.75
			// skips .9 and .8 and gets 10 seconds; appetite 0.5 also skips .5 and gets 5 seconds.
			if(m_Appetite > pairTime.Key || pairTime.Key == 0)
			{
				m_Timer.StartTime = pairTime.Value;
				m_Timer.m_OnDone += ShowFood;
				m_Timer.Start();
			}
			else
			{
				continue;
			}
			break;
		}
	}

	private void SetBrushTimer()
	{
		// Cleanliness above 0.41 waits 15 seconds; anything lower waits 10.
		if(m_Cleaniness > BRUSH_MIDDLE_LIMIT)
		{
			m_Timer.StartTime = BASE_TIME;
		}
		else
		{
			m_Timer.StartTime = BASE_TIME - BRUSH_TIMER_SUBTRACTION;
		}
		m_Timer.m_OnDone += ShowBrush;
		m_Timer.Start();
	}

	private void ShowFood()
	{
		UpdateValues();
		if(m_Appetite < 1)
		{
			ScrollDataItem dataItem = null;
			foreach (KeyValuePair<float, eFoodId> pairFood in m_FoodItemsDictionary)
			{
				// Here the comparison is inclusive, so appetite 0.5 suggests BANANA even though
				// its wait came from the lower band.
				if(m_Appetite >= pairFood.Key || pairFood.Key == 0)
				{
					dataItem = m_FoodhScrollData.GetScrollDataItemItemByItemId(pairFood.Value.ToString());
					break;
				}
			}
		
			if(dataItem != null)
			{
				m_BubbleHint.Show((dataItem as StableBaseTrayItem).DataStableItem.Item, m_HintLocation, 5.0f, dataItem.ItemId, m_FoodAnchorIndex, SetTimer);
			}
			else
			{
				Debug.LogError("No Food ScrollDataItem Found");
			}
			// Set even when no item was found, so brush gets priority next.
			m_ShowedFood = true;
		}
		else
		{
			SetTimer();
		}
	}

	private void ShowBrush()
	{
		UpdateValues();
		if(m_Cleaniness < 1)
		{
			if(m_BrushScrollData.m_ComponentList.Count > 0)
			{
				// Random.Range with integers excludes the upper bound, so any list index can be
				// picked.
				int random = UnityEngine.Random.Range(0, m_BrushScrollData.m_ComponentList.Count);
				m_BubbleHint.Show((m_BrushScrollData.m_ComponentList[random] as StableBaseTrayItem).DataStableItem.Item, m_HintLocation, 5.0f, m_BrushScrollData.m_ComponentList[random].ItemId, m_BrushAnchorIndex, SetTimer);
			}
			m_ShowedFood = false;
		}
		else
		{
			SetTimer();
		}
	}
	#endregion
}
