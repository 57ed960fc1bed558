using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.TaskProcessing;
using UnityEngine;

/// <summary>
/// PayoffState that transitions to the Bloom Animation when a child branch has finished, and sends back to the
/// Treetop View afterwards.
/// </summary>
public class StoryModeSuccessPayoffBudBloomState : StoryModeSuccessPayoffState
{
    #region Fields

    /// <summary>
    /// Seconds to wait after the second resume before finishing.
    /// </summary>
    private const float CONTINUE_DELAY = 0.5f;
    
    /// <summary>
    /// Tracks how many times this state has been resumed. This is to handle cases where the bud hangs open
    /// because the Cinemachine camera was animating when the flow enters this state.
    /// </summary>
    private int m_ResumeIndex = 0;
    
    private Timer m_Timer = new Timer(0f);

    #endregion 
    #region PayoffState

    /// <summary>
    /// Updates the payoff state.
    /// </summary>
    public override void UpdateState()
    {
        base.UpdateState();
        
        if (PauseManager.Instance.IsPaused)
        {
            return;            
        }
        
        m_Timer.Update();
    }
    
    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin() 
    {
        base.OnBegin();
        
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        
        TreetopView treetopView = FlowManager.Instance.CurrentView as TreetopView;
        
        // The blur texture is passed only when coming from a TreetopView that has one.
        if (treetopView != null && treetopView.BlurTexture != null)
        {
            parameters.Add("BlurTexture", treetopView.BlurTexture);
        }
        
        FlowManager.Instance.TriggerAction("GO_TO_BUD_BLOOM", parameters);
    }
    
    /// <summary>
    /// Called when the payoff state is resumed after an anchored state.
    /// </summary>
    public override void ResumeState() 
    {
        base.ResumeState();
               
        m_ResumeIndex += 1;
        
        // The first resume only fades from white and leaves the state running. A later resume
        // starts the delay that finishes it, so without a skip at least two resumes are needed.
        if (m_ResumeIndex == 1)
        {
            m_PayoffContext.FadeFromWhite();
        }
        else
        {            
            m_Timer.m_OnDone = OnTimerDone;
            m_Timer.Start(CONTINUE_DELAY);
        }
    }
    
    /// <summary>
    /// Gets the next state in the sequence.
    /// </summary>
    /// <returns>Id of the next state.</returns>
    public override string GetNextStateId() 
    {
        // A skip always goes to the main menu, whatever achievements were earned.
        if (m_HasSkipped)
        {
            return eStoryModeSuccessPayoffStateId.LOAD_MAIN_MENU_STATE;
        }
        
        // The whole-game check comes first, so a run that completes the game takes that path even
        // if the character's branch is also complete.
        if (m_PayoffContext.Achievement != null && AchievementManager.Instance.AreAllAchievementsEarned())
        {
            return eStoryModeSuccessPayoffStateId.GAME_COMPLETE_STATE;
        }
        
        if (m_PayoffContext.Achievement != null && AchievementManager.Instance.AreAllAchievementsEarned(m_PayoffContext.CharacterId))
        {
            return eStoryModeSuccessPayoffStateId.BRANCH_COMPLETE_STATE;
        }
        
        return eStoryModeSuccessPayoffStateId.TRANSITION_TO_CAROUSEL_STATE;
    }
    
    /// <summary>
    /// Handles skipping the payoff
    /// </summary>
    public override void Skip() 
    {
        base.Skip();
        
        // Skipping finishes at once, bypassing the resume count and the timer.
        m_IsDone = true;
    }

    #endregion
    #region Behavior

    /// <summary>
    /// Handles setting is done to true when the timer is complete.
    /// </summary>
    private void OnTimerDone()
    {
        m_IsDone = true;
    }

    #endregion
}
