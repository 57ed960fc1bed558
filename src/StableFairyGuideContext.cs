using UnityEngine;

/// <summary>
/// A stable tutorial run by the fairy: it hears the subjects it lists, and its states hear the trays
/// among them (the others, such as the view or the sticker manager, may speak while the view loads,
/// before the states have started); while a state runs, each tutorial step notified
/// (eStableFtuxStateId) moves it to the state of that id.
/// </summary>
public class StableFairyGuideContext : Context
{
    [SerializeField]
    protected StableFairyGuideBehaviour m_FairyGuide;

    public StableFairyGuideBehaviour FairyGuide
    {
        get { return m_FairyGuide; }
    }

    protected override void Awake()
    {
        base.Awake();

        RegisterSubjectsList();

        foreach (Subject subject in m_Subjects)
        {
            if (!(subject is StableItemManager))
            {
                continue;
            }

            foreach (State state in m_States)
            {
                if (state != null)
                {
                    subject.RegisterObserver(state);
                }
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        if (m_FairyGuide != null)
        {
            m_FairyGuide.Initialize();
        }
    }

    /// <summary>
    /// Follows the steps only while a state runs. Coming back from the purchase popup without buying
    /// returns to the step before it; a step with no state here is ignored.
    /// </summary>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        eStableFtuxStateId step = args as eStableFtuxStateId;

        if (step == null || m_CurrentState == null)
        {
            return;
        }

        if (step == eStableFtuxStateId.RETURN_FROM_PURCHASE_NO_ITEM)
        {
            if (m_CurrentState.StateId == (string)eStableFtuxStateId.PURCHASE_ITEM)
            {
                SetCurrentState(m_PreviousStateId);
            }
        }
        else if (GetState(step) != null)
        {
            SetCurrentState(step);
        }
    }
}
