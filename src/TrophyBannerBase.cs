/*
 * Base for trophy banners: Initialize stores the trophy, formats the tier's asset name into
 * FormattedIconSpriteName to pick the icon, and then sets the title. Without a title key, the id
 * plus "_TITLE" is shown unlocalized.
 */
using TelraTia.Extensions;
using UnityEngine;

public class TrophyBannerBase : MonoBehaviour
{
	protected TrophySystem.Trophy m_Trophy;

	[SerializeField]
	protected LandanoSprite m_TierIcon;

	[Header("Localized Texts")]
	[SerializeField]
	protected BoundedText m_Title;

	public int EmberValue => m_Trophy.GetEmberValue();

	protected virtual string FormattedIconSpriteName => "{0}";

	public virtual void Initialize(TrophySystem.Trophy trophy)
	{
		m_Trophy = trophy;
		m_TierIcon.SwitchSprite(string.Format(FormattedIconSpriteName, trophy.Tier.ToString().EnumToAssetName()));
		SetTexts();
	}

	protected virtual void SetTexts()
	{
		if (string.IsNullOrEmpty(m_Trophy.LocalizationKey_Title))
		{
			m_Title.UpdateText(m_Trophy.Id + "_TITLE");
		}
		else
		{
			m_Title.UpdateText(LocalizationManager.Instance.GetLocalizedString(m_Trophy.LocalizationKey_Title));
		}
	}
}
