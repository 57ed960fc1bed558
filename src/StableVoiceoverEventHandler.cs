using TelraTia.Voiceovers.VoiceoverResources;

/// <summary>
/// Plays the stable's voiceovers: the first visit and its wheel hint, the energy lines, the first
/// armour and decor visits, the item purchases, the decoration descriptions and the brushing
/// sparkles.
/// </summary>
public class StableVoiceoverEventHandler : VoiceoverEventHandler
{
    private const string ARMOR_ENHANCEMENT_FORMAT = "ARMOR_{0}";
    private const string DECOR_DESCRIPTION_FORMAT = "DECOR_{0}_DESC";

    protected override void HandleEventKey(string eventKey, object eventObject = null, System.Action<VoiceoverResource> onStart = null, System.Action<VoiceoverResource> onEnd = null)
    {
        string voiceoverKey = null;

        switch (eventKey)
        {
            case StableView.FIRST_TIME_VISIT_EVENT:
                voiceoverKey = VoiceoverResourcesData.FTUX_03_WHEEL;
                break;
            case StableView.WHEEL_HINT_EVENT:
                voiceoverKey = VoiceoverResourcesData.WHEEL_HINT;
                break;
            case StableView.HAPPINESS_VO_EVENT:
                // The view sends the happiness points on a low visit or an empty Play, the meter
                // its ratio once full.
                if (eventObject is float)
                {
                    float ratio = (float)eventObject;
                    voiceoverKey = ratio >= 1f ? VoiceoverResourcesData.ENERGY_FULL : ratio > 0f ? VoiceoverResourcesData.ENERGY_LOW : VoiceoverResourcesData.ENERGY_EMPTY;
                }
                break;
            case StableView.ACTIVITY_CHANGED_EVENT:
                if (eventObject is ActivityScrollableObject.eActivity)
                {
                    ActivityScrollableObject.eActivity activity = (ActivityScrollableObject.eActivity)eventObject;
                    voiceoverKey = activity == ActivityScrollableObject.eActivity.ARMOR ? VoiceoverResourcesData.FTUX_13_ARMOR : activity == ActivityScrollableObject.eActivity.DECOR ? VoiceoverResourcesData.FTUX_11_ROOM_DECOR : null;
                }
                break;
            case StableHappinessMeterController.FIRST_TIME_HAPPY_VO_EVENT:
                voiceoverKey = VoiceoverResourcesData.FTUX_10_FULL_ENERGY;
                break;
            case ItemPurchaseManager.DECORATION_PURCHASED_EVENT:
                voiceoverKey = VoiceoverResourcesData.FTUX_12_PLACE_DECOR;
                break;
            case ItemPurchaseManager.FIRST_TIME_ARMOUR_EVENT:
                voiceoverKey = VoiceoverResourcesData.FTUX_14_ARMOR_CONIFRM;
                break;
            case ItemPurchaseManager.ARMOR_PURCHASED_EVENT:
                voiceoverKey = eventObject is eArmourId.eEnhancement ? string.Format(ARMOR_ENHANCEMENT_FORMAT, eventObject) : null;
                break;
            case "DECORATIVE_ITEM_DESCRIPTION_VO":
                // The item ids are written as the keys hold them (LILY_01, STAR_FLOWER_01).
                voiceoverKey = eventObject is string ? string.Format(DECOR_DESCRIPTION_FORMAT, eventObject) : null;
                break;
            case BrushGameController.BRUSH_GAME_DONE_VO_EVENT:
                voiceoverKey = VoiceoverResourcesData.BRUSH_SPARKLES;
                break;
        }

        // The callbacks run even without a voiceover (INACTIVITY_IN_ACTIVITY has none), so the
        // view waiting on them goes on.
        PlayVO(string.IsNullOrEmpty(voiceoverKey) ? null : GetVoiceoverResource(voiceoverKey), onStart, onEnd);
    }
}
