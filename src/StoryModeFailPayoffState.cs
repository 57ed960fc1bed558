using UnityEngine;

/// <summary>
/// Parent class for all payoff states that live in a Story Mode Failure payoff.
/// </summary>
public class StoryModeFailPayoffState : PayoffState
{
    #region Fields

    [TypeSafeEnum(typeof(eStoryModeFailPayoffStateId))]
    public string m_StoryModeFailPayoffStateId;
    
    /// <summary>
    /// Context Object for this Story Mode Failure Payoff.
    /// </summary>
    protected StoryModeFailPayoffContext m_PayoffContext;
    
    #endregion
    #region Unity Methods

    /// <summary>
    /// Sets relevant fields.
    /// </summary>
    protected virtual void Awake()
    {
        // StateId comes from the serialized field, so that field must be set in the inspector for
        // this state to be found by id.
        StateId = m_StoryModeFailPayoffStateId;
    }

    #endregion
    #region PayoffState

    /// <summary>
    /// Assigns the context for the payoff sequence.
    /// </summary>
    /// <param name="context">Story Mode Failure Payoff Context.</param>
    public override void AssignContext(Context context) 
    {
        base.AssignContext(context);
        
        // The cast gives null for any other context type, and subclasses use m_PayoffContext
        // without checking.
        m_PayoffContext = context as StoryModeFailPayoffContext;
    }
    
    /// <summary>
    /// Gets the id of the next state.
    /// </summary>
    /// <returns>The id of the next payoff state.</returns>
    public override string GetNextStateId() 
    {
        // Null by default; subclasses override this to chain to their next state.
        return null;
    }

    #endregion
}
