/*
 * Story-mode success payoff state: Awake copies the serialized id into StateId, AssignContext
 * keeps a typed copy of the context, and returning null ends the state chain.
 */
using UnityEngine;

public class StoryModeSuccessPayoffState : PayoffState
{

    [TypeSafeEnumAttribute(typeof(eStoryModeSuccessPayoffStateId))]
    public string m_StoryModeSuccessPayoffStateId;

    protected StoryModeSuccessPayoffContext m_PayoffContext;


    protected virtual void Awake() 
    {
        StateId = m_StoryModeSuccessPayoffStateId;
    }

    public override void AssignContext(Context context)
    {
        base.AssignContext(context);
        // The `as` cast leaves m_PayoffContext null when the context is not a
        // StoryModeSuccessPayoffContext.
        m_PayoffContext = m_CurrentContext as StoryModeSuccessPayoffContext;
    }

    public override string GetNextStateId()
    {
        return null; /* Last state, no state to follow */
    }
}
