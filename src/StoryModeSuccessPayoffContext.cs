using Achievements;
using UnityEngine;

/// <summary>
/// PayoffContext for a successful story mode run.
/// </summary>
public class StoryModeSuccessPayoffContext : PayoffContext
{
    #region Fields
    
    [SerializeField]
    private UIButton m_SkipButton;
    
    #endregion
    #region Unity Methods

    /// <summary>
    /// Initializes relevant fields.
    /// </summary>
	protected override void Awake()
    {        
        base.Awake();
        
        // m_SkipButton must be assigned in the inspector, because Awake subscribes to it.
        m_SkipButton.ButtonFiredResponse += OnSkipButtonFired;
    }

    #endregion
    #region Persimmon Point Payoff Controller

    /// <summary>
    /// Starts this payoff.
    /// </summary>
    /// <param name="startingPayoffStateId">Where to start the payoff, defaults to empty.</param>
    public override void StartPayoff(string startingPayoffStateId = "") 
    {       
        base.StartPayoff(startingPayoffStateId);
        
        // A null or empty start id begins at the break away state.
        if (string.IsNullOrEmpty(startingPayoffStateId))
        {
            SetCurrentState(eStoryModeSuccessPayoffStateId.BREAK_AWAY_STATE.ToString());
        }
        else
        {
            SetCurrentState(startingPayoffStateId);
        }
        
        // This fires on every payoff start while all of the character's achievements are earned,
        // not only the first time.
        if (AchievementManager.Instance.AreAllAchievementsEarned(m_RideDefinition.CharacterId))
        {
            Telemetry.EndlessMode_Unlocked((string)m_RideDefinition.CharacterId);
        }
    }

    #endregion
    #region Behavior

    /// <summary>
    /// Callback when the skip button is fired.
    /// </summary>
    private void OnSkipButtonFired()
    {
        // A skip is forwarded once per state; further presses are ignored.
        if (m_CurrentState is PayoffState && !((PayoffState)m_CurrentState).HasSkipped)
        {            
            ((PayoffState)m_CurrentState).Skip();
        }
    }
    
    #endregion
}
