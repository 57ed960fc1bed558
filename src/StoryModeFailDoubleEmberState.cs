using System.Collections.Generic;
using Achievements;

/// <summary>
/// Payoff state that offers double embers after a failed story mode run.
/// </summary>
public class StoryModeFailDoubleEmberState : StoryModeFailPayoffState  
{
    #region Fields

    private const string GO_TO_DOUBLE_EMBERS_ACTION = "GO_TO_DOUBLE_EMBERS";
    private const string SHOW_DOUBLE_EMBERS_ON_ENDLESS = "ShowDoubleEmbersOnEndless";
    
    #endregion    
    #region PayoffState

    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        
        // With no configured cap the default is int.MaxValue, so any positive ember count passes
        // the upper bound.
        int doubleEmbersMaxValue = ConfigurationManager.Instance.GetIntValue("DoubleEmbersMaxValue", int.MaxValue);
        
        // Runs with zero embers are never offered doubling. Endless runs qualify only on a new
        // high score for the character or when ShowDoubleEmbersOnEndless is on; non-endless runs
        // always qualify.
        bool canOfferDoubleEmbers = AdvertisementHelper.IsRewardPreloaded && m_PayoffContext.EmbersCollected > 0 
            && m_PayoffContext.EmbersCollected < doubleEmbersMaxValue
            && ( (m_PayoffContext.IsEndless 
                  && (AchievementManager.Instance.GetHighScore(m_PayoffContext.CharacterId) > PayoffController.PreviousHighScore
                      || ConfigurationManager.Instance.GetBoolValue(SHOW_DOUBLE_EMBERS_ON_ENDLESS, false)))
                 || (!m_PayoffContext.IsEndless));
        
        if (canOfferDoubleEmbers)
        {
            int numAttempts = SaveManager.Instance.DoubleEmbersAttempts;

            int frequency = ConfigurationManager.Instance.GetIntValue("DoubleEmbersFrequency", 0);

            // The offer shows on every frequency-th eligible run. With frequency 3 it shows at
            // counts 0, 3 and 6. A frequency of 0 turns it off, and the check before % avoids
            // dividing by zero.
            if (frequency > 0 && numAttempts % frequency == 0 && AdvertisementHelper.IsRewardPreloaded)
            {
                SaveManager.Instance.DoubleEmbersAttempts++;
                
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("ParameterCloseOnDone", true);
                parameters.Add("ParameterEmberTransform", m_PayoffContext.EmberUI);
                
                FlowManager.Instance.TriggerAction(GO_TO_DOUBLE_EMBERS_ACTION, parameters);
            }
            else
            {
                // The counter also advances when the offer is withheld, so the cycle counts
                // eligible runs rather than offers shown.
                SaveManager.Instance.DoubleEmbersAttempts++;
                
                m_IsDone = true;
            }
            
        }
        else
        {
            m_IsDone = true;
        }
    }
    
    /// <summary>
    /// Called when the payoff state is resumed after an anchored state.
    /// </summary>
    public override void ResumeState() 
    {
        base.ResumeState();
        
        m_IsDone = true;
    }
    
    /// <summary>
    /// Gets the next state in the sequence.
    /// </summary>
    /// <returns>Id of the next state.</returns>
    public override string GetNextStateId() 
    {
        return eStoryModeFailPayoffStateId.POPUP_STATE;
    }

    #endregion
}
