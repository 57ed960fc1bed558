using UnityEngine;

/// <summary>
/// State of a time based powerup. It lasts its serialized duration unless a derived state decides
/// otherwise.
/// </summary>
public class PowerupState : State
{
    [TypeSafeEnum(typeof(ePowerupStateId))]
    [SerializeField] protected string m_PowerupStateId;

    [SerializeField] protected float m_Duration = 0.5f;

    protected TimeBasedPowerupContext m_PowerupContext;
    protected float m_TimeInState;

    /// <summary>
    /// True once the state has run its course.
    /// </summary>
    protected virtual bool HasEnded
    {
        get { return m_TimeInState >= m_Duration; }
    }

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);

        m_PowerupContext = context as TimeBasedPowerupContext;
        StateId = m_PowerupStateId;
    }

    public override void OnBegin()
    {
        base.OnBegin();

        m_TimeInState = 0f;
    }

    public override void UpdateState()
    {
        base.UpdateState();

        m_TimeInState += Time.deltaTime;

        if (HasEnded)
        {
            m_IsDone = true;
        }
    }
}
