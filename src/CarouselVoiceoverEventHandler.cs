using System.Collections.Generic;
using JalriZa.Extensions;
using TelraTia.Voiceovers;
using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Plays the main menu carousel voiceovers: the first visit, the selected character's name, its
/// bio on the first inactivity prompt and the idle prompts after it, endless mode and the trophy
/// first-time flow. The menu can silence it while a store popup is up.
/// </summary>
public class CarouselVoiceoverEventHandler : VoiceoverEventHandler
{
    private const string CHARACTER_NAME_FORMAT = "CHARACTER_NAME_{0}";
    private const string CHARACTER_BIO_FORMAT = "BIO_VOICEOVER_{0}";
    private const string CHARACTER_ENDING_FORMAT = "{0}_ENDING";
    private const string FORCE_STOP_EVENT = "Force_Stop_Vo";

    /// <summary>
    /// Characters whose bio has played since the menu was loaded.
    /// </summary>
    private readonly HashSet<string> m_BioPlayed = new HashSet<string>();
    private bool m_IsEnabled = true;

    public override void OnNotify(ISubject subject, object args)
    {
        if (args is string)
        {
            if ((string)args == MainMenuView.EVENT_STOP_VOS)
            {
                m_IsEnabled = false;
                VoiceoverManager.Instance.Stop();
            }
            else if ((string)args == MainMenuView.EVENT_ENABLE_VOS)
            {
                m_IsEnabled = true;
            }
        }

        base.OnNotify(subject, args);
    }

    protected override void HandleEventKey(string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        if (eventKey == FORCE_STOP_EVENT)
        {
            VoiceoverManager.Instance.Stop();
            return;
        }

        // While silenced, the callbacks still run so the carousel timers go on.
        string voiceoverKey = m_IsEnabled ? GetVoiceoverKey(eventKey, eventObject) : null;
        PlayVO(string.IsNullOrEmpty(voiceoverKey) ? null : GetVoiceoverResource(voiceoverKey), onStart, onEnd);
    }

    private string GetVoiceoverKey(string eventKey, object eventObject)
    {
        eCharacterId character = eventObject as eCharacterId;

        switch (eventKey)
        {
            case MainMenuView.EVENT_REACHED_CAROUSEL:
                return VoiceoverResourcesData.SELECT_HORSE_SWIPE;

            case MainMenuView.TROPHY_FTUX_VO:
                return VoiceoverResourcesData.FTUX_17_ACHIEVEMENTS;

            case CarouselScrollDataItem.EVENT_CHARACTER_SELECTED:
                return character != null ? string.Format(CHARACTER_NAME_FORMAT, NameToken(character)) : null;

            case CarouselScrollDataItem.EVENT_CAROUSEL_INACTIVITY:
                if (character == null)
                {
                    return null;
                }

                // The bio keys keep the character id as written (STAR_FLOWER).
                if (m_BioPlayed.Add(character.Value))
                {
                    return string.Format(CHARACTER_BIO_FORMAT, character.Value);
                }

                return StoreExtensions.IsItemLocked(character) ? VoiceoverResourcesData.CAROUSEL_IDLE_RANDOM_LOCKED : VoiceoverResourcesData.CAROUSEL_IDLE_RANDOM_UNLOCKED;

            case CarouselScrollDataItem.EVENT_ENDLESS_MODE_UNLOCKED:
                return character != null ? string.Format(CHARACTER_ENDING_FORMAT, NameToken(character)) : null;

            default:
                return null;
        }
    }

    /// <summary>
    /// The name, intro and ending keys write the character without underscores (STARFLOWER).
    /// </summary>
    private static string NameToken(eCharacterId character)
    {
        return character.Value.Replace("_", string.Empty);
    }
}
