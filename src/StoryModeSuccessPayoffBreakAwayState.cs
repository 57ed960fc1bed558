using System.Collections;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// PayoffState that triggers the slow mo transition and end of race callbacks.
/// </summary>
public class StoryModeSuccessPayoffBreakAwayState : StoryModeSuccessPayoffState
{
    #region Fields

    private const float EASE_TIME = 0.5f;
    private const float SLOW_MO_TIME_SCALE = 0.25f;
    
    [SerializeField]
    private AudioClip m_BreakawaySFX;
    
    #endregion
    #region PayoffState

    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin() 
    {
        base.OnBegin();
        
        // Without a FlowManager the slow motion is skipped and the time scale is left unchanged.
        if (FlowManager.IsInstanceNull)
        {
            m_IsDone = true;
            return;
        }
        
        // Quarter speed. The SFX pitch follows the time scale so sounds slow down with the game.
        Time.timeScale = SLOW_MO_TIME_SCALE;
        AudioManager.Instance.SetSFXPitch(Time.timeScale);
        GameEvents.Fire(GameEvent.OnBreakAwayInitiated, this);

        AudioManager.Instance.PlaySFX(m_BreakawaySFX);
    }
    
    /// <summary>
    /// Called when the payoff state is resumed after an anchored state.
    /// </summary>
    public override void ResumeState() 
    {
        base.ResumeState();
        
        this.StartStoppableCoroutine(EndSlowMo());
    }
    
    /// <summary>
    /// Gets the next state in the sequence.
    /// </summary>
    /// <returns>Id of the next state.</returns>
    public override string GetNextStateId() 
    {
        return eStoryModeSuccessPayoffStateId.DOUBLE_EMBERS_STATE;
    }

    #endregion
    #region Behaviors
    
    /// <summary>
    /// Coroutine that ends slow mo after a duration, and sets the time back to normal.
    /// </summary>
    /// <returns>IEnumerator for coroutine.</returns>
    private IEnumerator EndSlowMo() 
    {
        float currentTime = 0f;
        
        while (currentTime < EASE_TIME)
        {
            // Time.deltaTime is scaled, so dividing by timeScale gives real time and the ease
            // lasts 0.5 real seconds. At scale 0.25 a scaled delta of 0.005 counts as 0.02.
            currentTime =  Mathf.Clamp(currentTime + Time.deltaTime / Time.timeScale, 0, EASE_TIME);
            
            // Eases the scale from 0.25 up to 1. Halfway through it is 0.625.
            Time.timeScale = Mathf.Lerp(SLOW_MO_TIME_SCALE, 1.0f, currentTime / EASE_TIME);
            AudioManager.Instance.SetSFXPitch(Time.timeScale);
            
            yield return null;
        }
        
        // WaitForSeconds uses scaled time, which is back to 1 by now, so this holds for 0.5 s
        // more.
        yield return new WaitForSeconds(EASE_TIME);
        
        m_IsDone = true;
    }

    #endregion
}
