using UnityEngine;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// This handler listens for events that concern this game mode and plays the
/// matching voiceovers based on event keys and objects.
/// </summary>
public class TreetopVoiceoverEventHandler : VoiceoverEventHandler
{
    /// <summary>
    /// Seconds during which further fairy taps play no guide voiceover after one has played.
    /// </summary>
    private const float TAP_TIMER_TIME = 15f;

    /// <summary>
    /// Incremented on every tap, including taps that fall inside the cooldown.
    /// </summary>
    private int m_CurrentTapFairyGuideCount = 0;
    private bool m_CanPlayTapVO = true;

    /// <summary>
    /// Only ticks while the game is unpaused, so the cooldown does not run out during a pause.
    /// </summary>
    private Timer m_TapTimer = new Timer (0);

    private void Update ()
    {
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        m_TapTimer.Update ();
    }

    /// <summary>
    /// When an event is recieved, map it to a VO.
    /// </summary>
    protected override void HandleEventKey (string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        switch (eventKey)
        {
            case "EventTapFairyGuide":
            {
                HandleTapFairyGuidEvent (onStart, onEnd);
                break;
            }

            case "TreetopEvolutionStarted":
            {
                HandleEverbloomEvolution (eventObject, onStart, onEnd);
                break;
            }
            
            default:
            {
                break;
            }
        }
    }

    /// <summary>
    /// Plays the guide VO when the player taps on the fairy, at most once per tap timer period.
    /// </summary>
    private void HandleTapFairyGuidEvent (System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        string guideKey = string.Empty;
        // While the cooldown runs, guideKey stays empty and the empty key is still passed to
        // PlayVO.
        if (m_CanPlayTapVO)
        {
            m_CanPlayTapVO = false;
            // The done callback is set before Start so the cooldown always reopens the tap
            // voiceover.
            m_TapTimer.m_OnDone = OnTapTimerDone; 
            m_TapTimer.Start (TAP_TIMER_TIME);
            guideKey = "TREE_EXIT";
        }

        m_CurrentTapFairyGuideCount++;

        // Called even during the cooldown so that onStart and onEnd still reach the caller.
        PlayVO (GetVoiceoverResource (guideKey), onStart, onEnd);
    }
    /// <summary>
    /// When the fairy tree grows, play the voiceover matching the evolution stage. 
    /// </summary>
    private void HandleEverbloomEvolution (object eventObject, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        string everbloomGrowthVOKey = string.Empty;     
        // Only int stages 0 to 3 map to EVOLUTION_1 to EVOLUTION_4; any other value or type keeps
        // the empty key.
        if (eventObject is int)
        {
            if ((int)eventObject == 0)
            {
                everbloomGrowthVOKey = "EVOLUTION_1";
            }
            else if ((int)eventObject == 1)
            {
                everbloomGrowthVOKey = "EVOLUTION_2";
            }
            else if ((int)eventObject == 2)
            {
                everbloomGrowthVOKey = "EVOLUTION_3";
            }
            else if ((int)eventObject == 3)
            {
                everbloomGrowthVOKey = "EVOLUTION_4";
            }
        }
      
        // Called for every stage, mapped or not, so the caller's callbacks are still given to
        // PlayVO.
        PlayVO (GetVoiceoverResource (everbloomGrowthVOKey), onStart, onEnd);
    }

    private void OnTapTimerDone ()
    {
        m_CanPlayTapVO = true;
    }
}
