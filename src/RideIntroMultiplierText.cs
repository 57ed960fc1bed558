using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// The "x2" shown by the ride intro when the rider's armour multiplies what is collected; it stays
/// hidden without a multiplier.
/// </summary>
public class RideIntroMultiplierText : MonoBehaviour
{
    private const string MULTIPLIER_FORMAT = "x{0}";

    [SerializeField] private TextMeshPro m_Text;

    private bool m_HasMultiplier;

    public void Initialize(float multiplier)
    {
        m_HasMultiplier = multiplier > 1f;

        if (m_Text != null)
        {
            m_Text.text = string.Format(MULTIPLIER_FORMAT, multiplier.ToString("0.##", CultureInfo.InvariantCulture));
        }

        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(m_HasMultiplier);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
