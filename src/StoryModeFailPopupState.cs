using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// A Payoff State used for Story Mode Fail, prompting the user to restart the story.
/// </summary>
public class StoryModeFailPopupState : StoryModeFailPayoffState 
{
    #region Fields

    private const string GO_TO_RIDE_FAILED_POPUP = "GO_TO_RIDE_FAILED_MENU";

    [SerializeField]
    protected CameraScreenshot m_Screenshot;
    
    #endregion
    #region PayoffState

    /// <summary>
    /// Handles all logic that occurs when this payoff state begins. Should NOT rely on itself
    /// to determine when it is done, it just fires the initial invocations.
    /// </summary>
    public override void OnBegin() 
    {
        base.OnBegin();
        
        this.StartStoppableCoroutine(TakeScreenshotOnDelay());
    }

    /// <summary>
    /// Called when the payoff state is resumed after an anchored state.
    /// </summary>
    public override void ResumeState() 
    {
        base.ResumeState();
        
        // Returning from the popup is what completes this state.
        m_IsDone = true;
    }
    
    /// <summary>
    /// Gets the next state in the sequence.
    /// </summary>
    /// <returns>Id of the next state.</returns>
    public override string GetNextStateId() 
    {
        // If the failed-run popup is still the current view, the story resets; any other view ends
        // the payoff.
        if (FlowManager.Instance.CurrentView is FailedRunPopupView)
        {
            return eStoryModeFailPayoffStateId.RESET_STATE;
        }
        else
        {
            return eStoryModeFailPayoffStateId.END_STATE;
        }
    }

    #endregion
    #region Behaviors

    /// <summary>
    /// Coroutine that waits one frame before screenshotting the screen and firing the 
    /// GO_TO_RIDE_FAILED_POPUP action.
    /// </summary>
    /// <returns>Nothing.</returns>
    private IEnumerator TakeScreenshotOnDelay() 
    {
        // Defers the capture by one frame instead of taking it inside OnBegin.
        yield return null;
        
        if (m_Screenshot != null)
        {
            m_Screenshot.TakeScreenshot(OnScreenshotTaken);
        }
        else
        {
            // With no screenshot component the popup still opens, just without a "Screenshot"
            // parameter.
            OnScreenshotTaken(null);
        }
    }
        
    /// <summary>
    /// Event callback for when the screenshot is taken, opens the popup and passes in the screenshot.
    /// </summary>
    /// <param name="texture">Screenshot texture.</param>
    private void OnScreenshotTaken(Texture texture)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        
        if (texture != null)
        {
            // The key is added only for a real texture, so the popup must cope with it being
            // absent.
            parameters.Add("Screenshot", texture);
        }

        FlowManager.Instance.TriggerAction(GO_TO_RIDE_FAILED_POPUP, parameters);
    }

    #endregion
}
