using UnityEngine;

/// <summary>
/// The "more apps" cross-promotion button: shown at a location from its prefab, hidden, or
/// removed. Its content is the ad network's "MoreApps" location, loaded when the button opens.
/// </summary>
public class MoreAppsManager : SingletonComponent<MoreAppsManager>
{
    private const string MORE_APPS_LOCATION = "MoreApps";

    private GameObject m_Button;
    private string m_ButtonPrefabPath;

    public bool IsButtonVisible
    {
        get { return m_Button != null && m_Button.activeSelf; }
    }

    /// <summary>
    /// Shows the button of that prefab for the location, building it when the prefab changed.
    /// </summary>
    public void ShowMoreAppsButton(string location, string buttonPrefabPath)
    {
        if (m_Button == null || m_ButtonPrefabPath != buttonPrefabPath)
        {
            RemoveButton();
            GameObject prefab = Resources.Load<GameObject>(buttonPrefabPath);

            if (prefab == null)
            {
                return;
            }

            m_Button = Instantiate(prefab);
            m_Button.transform.SetParent(transform, false);
            m_ButtonPrefabPath = buttonPrefabPath;
        }

        m_Button.SetActive(true);
    }

    /// <summary>
    /// Loads the more apps page behind the button, so that it opens at once.
    /// </summary>
    public void MoreAppsOpeningCallback()
    {
        if (IsButtonVisible)
        {
            AdNetwork.Cache(MORE_APPS_LOCATION);
        }
    }

    public void HideMoreAppsButton()
    {
        if (m_Button != null)
        {
            m_Button.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the button at once; with removeButton it is destroyed, to be built again when shown.
    /// </summary>
    public void HideMoreAppsButtonImmediately(bool removeButton)
    {
        if (removeButton)
        {
            RemoveButton();
        }
        else
        {
            HideMoreAppsButton();
        }
    }

    private void RemoveButton()
    {
        if (m_Button != null)
        {
            Destroy(m_Button);
        }

        m_Button = null;
        m_ButtonPrefabPath = null;
    }
}
