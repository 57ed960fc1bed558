using UnityEngine;

/// <summary>
/// A state of the stable's tutorial: the tutorial of one activity (its ActivityFtuxContext) while that
/// activity is on the wheel and its tutorial is not done, or, for the activity NONE, no tutorial. The
/// activity's tutorial counts as done once its context reaches the completion step.
/// </summary>
public class StableFtuxState : State
{
    public const string NONE_STATE_ID = "NONE";

    [SerializeField]
    protected ActivityScrollableObject.eActivity m_Activity = ActivityScrollableObject.eActivity.NONE;

    [SerializeField]
    protected ActivityFtuxContext m_ActivityFtuxContext;

    [TypeSafeEnum(typeof(eStableFtuxStateId))]
    [SerializeField]
    protected string m_CompletionStateId = eStableFtuxStateId.ACTIVITY_COMPLETE;

    /// <summary>
    /// Whether the activity's tutorial has been completed (NONE has none to complete).
    /// </summary>
    public static bool IsFtuxComplete(ActivityScrollableObject.eActivity activity)
    {
        switch (activity)
        {
            case ActivityScrollableObject.eActivity.BRUSH:
                return SaveManager.Instance.BrushFtuxComplete;
            case ActivityScrollableObject.eActivity.FOOD:
                return SaveManager.Instance.FoodFtuxComplete;
            case ActivityScrollableObject.eActivity.ARMOR:
                return SaveManager.Instance.ArmorFtuxComplete;
            case ActivityScrollableObject.eActivity.DECOR:
                return SaveManager.Instance.DecorFtuxComplete;
            default:
                return true;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        StateId = m_Activity == ActivityScrollableObject.eActivity.NONE ? NONE_STATE_ID : m_Activity.ToString();
    }

    public override void OnBegin()
    {
        base.OnBegin();

        if (m_ActivityFtuxContext != null && !IsFtuxComplete(m_Activity))
        {
            m_ActivityFtuxContext.Initialize(m_CurrentContext as StableFtuxContext);
        }
    }

    public override void UpdateState()
    {
        base.UpdateState();

        if (m_ActivityFtuxContext == null || !m_ActivityFtuxContext.isActive)
        {
            return;
        }

        State step = m_ActivityFtuxContext.CurrentState;

        if (!IsFtuxComplete(m_Activity) && step != null && step.StateId == m_CompletionStateId)
        {
            SetFtuxComplete();
        }
        else if (IsFtuxComplete(m_Activity) && (step == null || step.StateId == (string)eStableFtuxStateId.PURCHASE_ITEM))
        {
            // The completed tutorial has played its last step, or the player buys again before it
            // has (the tutorial is not taught twice).
            SetStableContextToNoneState();
        }
    }

    public override void OnEnd()
    {
        EndActivityFtux();
        base.OnEnd();
    }

    /// <summary>
    /// Ends this activity's tutorial and moves the stable's tutorial to no tutorial.
    /// </summary>
    public void SetStableContextToNoneState()
    {
        if (m_CurrentContext != null && m_CurrentContext.CurrentState == this)
        {
            m_CurrentContext.SetCurrentState(NONE_STATE_ID);
        }
    }

    /// <summary>
    /// Stops the activity's tutorial if it runs.
    /// </summary>
    public void EndActivityFtux()
    {
        if (m_ActivityFtuxContext != null && m_ActivityFtuxContext.isActive)
        {
            m_ActivityFtuxContext.isActive = false;
            m_ActivityFtuxContext.SetCurrentState(null);
        }
    }

    private void SetFtuxComplete()
    {
        switch (m_Activity)
        {
            case ActivityScrollableObject.eActivity.BRUSH:
                SaveManager.Instance.BrushFtuxComplete = true;
                break;
            case ActivityScrollableObject.eActivity.FOOD:
                SaveManager.Instance.FoodFtuxComplete = true;
                break;
            case ActivityScrollableObject.eActivity.ARMOR:
                SaveManager.Instance.ArmorFtuxComplete = true;
                break;
            case ActivityScrollableObject.eActivity.DECOR:
                SaveManager.Instance.DecorFtuxComplete = true;
                break;
        }
    }
}
