using Cytera.MobileNetwork;
using UnityEngine;
using UnityEngine.UI;

using TrophySystem;

/// <summary>
/// Class <c>TrophyDebugBanner</c> handles the in-scene banner that will show the total trophy data information 
/// and allow the testers to modify the information.
/// </summary>
public class TrophyDebugBanner : MonoBehaviour
{
    // Constants for formatting the metrics to match our design needs.
    private const string TITLE_FORMAT = "{0}. {1}";

    // The trophy for which this banner controls.
    private Trophy m_Trophy = null;
    //-----------------------------------------------------------------------------------------------------------------
    #region Member Variables

    [Header("Texts")]
    [SerializeField]
    private TextMesh m_Title    = null;
    /// <summary>
    /// Title shows the zero-based trophy Index plus one, e.g. Index 0 shows as "1. &lt;title&gt;".
    /// </summary>
    [SerializeField]
    private TextMesh m_Desc     = null;

    /// <summary>
    /// The toggles enforce revealed and collected imply earned, and collected implies revealed.
    /// </summary>
    [Header("Toggles")]
    [SerializeField]
    private Toggle m_IsEarned   = null;
    [SerializeField]
    private Toggle m_IsCollected= null; 
    [SerializeField]
    private Toggle m_IsRevealed = null;
    #endregion Member Variables
    //-----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Initialize this banner with all the trophy data.
    /// </summary>
    /// <param name="trophy">Trophy to initialize the scene's banner from.</param>
    public void Initialize(Trophy trophy)
    {
        // Set the trophy and update the banner elements.
        m_Trophy = trophy;

        // If the trophy is null, don't update the information.
        if(m_Trophy != null )
        {
            // Update the title information.
            m_Title.text = string.Format(TITLE_FORMAT, m_Trophy.Index + 1, LocalizationManager.Instance.GetLocalizedString(m_Trophy.LocalizationKey_Title));
            // Both texts are resolved once at initialisation and don't follow a later language
            // change.
            m_Desc.text  = LocalizationManager.Instance.GetLocalizedString(m_Trophy.LocalizationKey_Info); 

            // Update the debug booleans.
            m_IsEarned.isOn    = m_Trophy.IsEarned;
            // Setting isOn here can fire the toggle handlers, which then write the same values
            // back to the trophy.
            m_IsCollected.isOn = m_Trophy.IsCollected;
            m_IsRevealed.isOn  = m_Trophy.IsRevealed;
        }
    }

    //-----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Handle the Toggling of the <c>IsEarned</c> boolean within <c>Trophy</c>
    /// If true, will do nothing.
    /// If false, will set the other booleans to false.
    /// </summary>
    /// <param name="isOn">New value.</param>
    public void ToggleIsEarned(bool isOn)
    {
        // Update the trophy's field.
        m_Trophy.IsEarned = isOn;

        // If the boolean is false we need to disable the other booleans.
        if(!isOn)
        {
            // Set the booleans, falses ignore the event.
            m_IsCollected.isOn = false; 
            // Setting the toggle first may fire its handler with false, which only writes false
            // and changes nothing else.
            m_Trophy.IsCollected = false; 
            m_IsRevealed.isOn = false;
            m_Trophy.IsRevealed = false; 
        }
    }

    //-----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Handle the Toggling of the <c>IsCollected</c> boolean within <c>Trophy</c>
    /// If true, will set IsEarned and IsRevealed to true as well.
    /// If false, will do nothing.
    /// </summary>
    /// <param name="isOn">New value.</param>
    public void ToggleIsCollected(bool isOn)
    {
        // Update the trophy's field.
        m_Trophy.IsCollected = isOn;

        // If the boolean is true we need to update the other values.
        if(isOn)
        {
            // Update the booleans.
            m_IsEarned.isOn = true;
            // Collecting forces earned and revealed so the trophy never shows as collected but
            // hidden.
            m_Trophy.IsEarned = true;

            // Update the booleans.
            m_IsRevealed.isOn = true;
            m_Trophy.IsRevealed = true;
        }
    }

    //-----------------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Handle the Toggling of the <c>IsRevealed</c> boolean within <c>Trophy</c>
    /// If true, will set IsEarned to true as well.
    /// If false, will do nothing.
    /// </summary>
    /// <param name="isOn">New value.</param>
    public void ToggleIsRevealed(bool isOn)
    {
        // Update the trophy's field.
        m_Trophy.IsRevealed = isOn;

        // If the boolean is true we need to update the other values.
        if(isOn)
        {
            // Update the booleans.
            m_IsEarned.isOn = true;
            // A revealed trophy must be earned; collected is left as it was.
            m_Trophy.IsEarned = true;
        }
    }
}
