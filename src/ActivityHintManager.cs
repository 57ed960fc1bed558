/*
 * Base for per-activity hint managers. It holds the FTUX context, the activity it serves and an
 * inactivity wait, and it gives subclasses a hint that does nothing and a default of refusing to
 * play one.
 */
using UnityEngine;

public class ActivityHintManager : MonoBehaviour
{
	#region Inspector Variables
	[SerializeField] protected ActivityFtuxContext m_Context = null;
	[SerializeField] protected ActivityScrollableObject.eActivity m_ActivityName;
	[SerializeField] protected float m_InactivityWaitTime = 10.0f;
	#endregion

	#region Properties
	public ActivityScrollableObject.eActivity ActivityName
	{
		get { return m_ActivityName; }
	}

	public float InactivityWaitTime
	{
		get { return m_InactivityWaitTime; }
	}
	#endregion

	#region Interface
	public virtual void PlayCorrectHint(){}
	
	public virtual bool CanPlayCorrectHint()
	{
		return false;
	}

	public void ChangeStateToNone()
	{
		m_Context.SetCurrentState(null);
	}

	/// <summary>
	/// Returns null instead of throwing when no context is assigned.
	/// </summary>
	public State CurrentState()
	{
		if (m_Context != null)
		{
			return m_Context.CurrentState;
		}
		return null;
	}
	#endregion
}
