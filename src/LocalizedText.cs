using UnityEngine;

/// <summary>
/// Shows the localized string of m_LocalizedKey in the TextMesh beside it.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizedText : MonoBehaviour
{
    public string m_LocalizedKey = string.Empty;

    private string m_ShownKey;

    private void Start()
    {
        RefreshText();
    }

    /// <summary>
    /// Shows the string of the key, unless it is already shown.
    /// </summary>
    public void RefreshText()
    {
        if (m_ShownKey != m_LocalizedKey)
        {
            ForceRefresh();
        }
    }

    /// <summary>
    /// Looks the string up again and shows it.
    /// </summary>
    public void ForceRefresh()
    {
        m_ShownKey = m_LocalizedKey;

        if (!string.IsNullOrEmpty(m_LocalizedKey))
        {
            GetComponent<TextMesh>().text = LocalizationManager.Instance.GetLocalizedString(m_LocalizedKey);
        }
    }
}
