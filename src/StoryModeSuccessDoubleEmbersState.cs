using System.Collections.Generic;

/// <summary>
/// Payoff state that handles firing the double embers flow.
/// </summary>
public class StoryModeSuccessDoubleEmbersState : StoryModeSuccessPayoffState  
{
    #region Fields

    private const string GO_TO_DOUBLE_EMBERS_ACTION = "GO_TO_DOUBLE_EMBERS";
    
    #endregion    
    #region PayoffState

    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin()
    {
        base.OnBegin();
        
        int doubleEmbersMaxValue = ConfigurationManager.Instance.GetIntValue("DoubleEmbersMaxValue", int.MaxValue);
        
        // Same gate as the fail variant but without the endless or high-score rule. An FTUX payoff
        // never gets the offer.
        bool canOfferDoubleEmbers = AdvertisementHelper.IsRewardPreloaded && !PayoffController.IsFtuxPayoff
            && m_PayoffContext.EmbersCollected > 0 && m_PayoffContext.EmbersCollected < doubleEmbersMaxValue;
        
        if (canOfferDoubleEmbers)
        {
            int numAttempts = SaveManager.Instance.DoubleEmbersAttempts;
            
            int frequency = ConfigurationManager.Instance.GetIntValue("DoubleEmbersFrequency", 0);

            // The offer shows on every frequency-th eligible run, for example counts 0, 3 and 6
            // with frequency 3. A frequency of 0 disables it.
            if (frequency > 0 && numAttempts % frequency == 0 && AdvertisementHelper.IsRewardPreloaded)
            {
                SaveManager.Instance.DoubleEmbersAttempts++;
                
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                // Unlike the fail variant, "ParameterCloseOnDone" is not passed here.
                parameters.Add("ParameterEmberTransform", m_PayoffContext.EmberUI);
                
                FlowManager.Instance.TriggerAction(GO_TO_DOUBLE_EMBERS_ACTION, parameters);
            }
            else
            {
                // The counter still advances when no offer is shown.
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
        return eStoryModeSuccessPayoffStateId.LOAD_RIDE_END_STATE;
    }

    #endregion
}
