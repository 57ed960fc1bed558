/*
 * Sets up one item card on the order screen and carries out its purchase. Initialize stores the
 * activity, item id and base price, places a copy of the item model under the matching anchor,
 * then runs the per-activity setup. Every setup fills the localized title and description, moves
 * the title above the description and computes the price. Armour setup also shows the enhancement
 * icon and silhouette, colours the description, and picks the voiceover data that PurchaseItem
 * hands to observers. Initialize must run before PurchaseItem or Refresh, because it captures the
 * base price and the normal price colour.
 */
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// Class for handling purchases of items in the order screen.
/// Contains methods for importing price and description information
/// and setting shadows and silhouette of the item.  Will also handle any
/// additional items that need to be set in the item for
/// presentation, such as armour enhancement icon
/// </summary>
public class ItemPurchaseManager : SubjectObserver
{
    /// <summary>
    /// Filled with the activity enum name and an id: for activity FOOD and id "Apple", TITLE_KEY
    /// gives "FOOD_Apple_TITLE". For armour, the description id is the enhancement name instead of
    /// the item id.
    /// </summary>
    public const string DESCRIPTION_KEY = "{0}_{1}_DESC";
    public const string TITLE_KEY = "{0}_{1}_TITLE";

    public const string ARMOR_PURCHASED_EVENT = "ARMOR_PURCHASED_EVENT";
    public const string DECORATION_PURCHASED_EVENT = "DECORATION_PURCHASED_EVENT";
	public const string FIRST_TIME_ARMOUR_EVENT = "FIRST_TIME_ARMOUR_EVENT";
    private const string SILHOUETTE_SPRITE_FORMAT = "Mannequin{0}";
    private const string SILHOUETTE_SHADOW_SPRITE_FORMAT = "Mannequin{0}_Shadow";
    private const string ENHANCEMENT_SPRITE_FORMAT = "Enhancement_{0}";

    /// <summary>
    /// Gap between the enhancement icon and the description text. SetArmour also uses it when
    /// shifting the description right.
    /// </summary>
    private const float MIN_ENHANCEMENT_ICON_OFFSET = 10f;

    /// <summary>
    /// Maximum number of duplicate brushes or food that can be purchased in one checkout
    /// </summary>
    private const int MAX_QUANTITY_ALLOWED = 99;

    private static readonly Vector3 ITEM_SCALE = new Vector3(1.3f, 1.3f, 1f);

    /// <summary>
    /// Enhancements with no entry here keep the description text's existing colour.
    /// </summary>
    private static readonly Dictionary<eArmourId.eEnhancement, Color32> ENHANCEMENT_TEXT_COLOUR = new Dictionary<eArmourId.eEnhancement, Color32>()
    {
        {eArmourId.eEnhancement.EMBER, new Color32(232, 121, 59, 255)},
        {eArmourId.eEnhancement.HEART, new Color32(217, 77, 88, 255)},
        {eArmourId.eEnhancement.PETAL, new Color32(195, 94, 169, 255)},
        {eArmourId.eEnhancement.POWERUP, new Color32(66, 196, 192, 255)}
    };

    #region Text
    [Header("Text")]
    [SerializeField]
    protected BoundedText m_ItemTitleText = null;
    [SerializeField]
    protected BoundedText m_ItemPriceText = null;
    [SerializeField]
    protected BoundedText m_ItemDescriptionText = null;
    [SerializeField]
    protected Color m_DisableTextColor = Color.white;
    [SerializeField]
    protected float m_TitleTextYOffset = 20f;
    [SerializeField]
    protected Transform m_TitleTextUpperLimit = null;
    [SerializeField]
    protected AdjustToCenter m_AdjustToCenter;
    #endregion

    #region Asset Anchors
    [Header("Asset Anchors")]
    [SerializeField]
    protected Transform m_BrushAnchor = null;
    [SerializeField]
    protected Transform m_FoodAnchor = null;
    [SerializeField]
    protected Transform m_ArmorAnchor = null;
    [SerializeField]
    protected Transform m_DecorAnchor = null;
    #endregion

    #region Armour Components
    [Header("Armour Components")]
    [SerializeField]
    protected LandanoSprite m_ArmourEnhancementIcon = null;
    [SerializeField]
    protected LandanoSprite m_Silhouette = null;
    #endregion

    #region Shadow
    [Header("Shadow")]
    [SerializeField]
    protected GameObject m_Shadow = null;
    #endregion

	/// <summary>
	/// Type of item being sold.
	/// </summary>
	private ActivityScrollableObject.eActivity m_Activity = ActivityScrollableObject.eActivity.FOOD;
	private string m_ItemId = string.Empty;
	private int m_Price;
    /// <summary>
    /// Stays an empty dictionary unless SetDecor or SetUpArmourPurchaseVO replaces it. It is sent
    /// to observers on every successful purchase.
    /// </summary>
    private Dictionary<string, object> m_OnPurchaseVOData = new Dictionary<string, object>();
    /// <summary>
    /// Not changed anywhere in this class, so the price stays equal to m_OriginalPrice.
    /// </summary>
    private int m_Quantity = 1;
    /// <summary>
    /// The default is overwritten by Initialize.
    /// </summary>
    private int m_OriginalPrice = 50;
    private Color m_OriginalColor = Color.white;

	public void Initialize(ActivityScrollableObject.eActivity activity, GameObject item, string itemID, int price)
	{
		m_Activity = activity;
		m_ItemId = itemID;
        m_OriginalPrice = price;
        // Captured before CalculatePrice can switch the text to m_DisableTextColor, so that colour
        // can be restored later.
        m_OriginalColor = m_ItemPriceText.m_TextColor;

		// An activity with no anchor falls back to this object's own transform.
		Transform anchor = GetActivityAnchor(m_Activity);
		if (item != null)
		{
			// The copy's local position and rotation are zeroed so it sits exactly on the anchor.
			GameObject obj = Instantiate(item, anchor) as GameObject;
			obj.transform.localPosition = Vector3.zero;
            obj.transform.localEulerAngles = Vector3.zero;
            obj.transform.localScale = ITEM_SCALE;
		}

        // This branch tests m_Activity and the later ones test the parameter; both hold the same
        // value here.
        if (m_Activity == ActivityScrollableObject.eActivity.FOOD)
        {
            SetFood();
        }
        else if (activity == ActivityScrollableObject.eActivity.ARMOR)
        {
            SetArmour();
        }
        else if (activity == ActivityScrollableObject.eActivity.BRUSH)
        {
            SetBrush();
        }
        else if (activity == ActivityScrollableObject.eActivity.DECOR)
        {
            SetDecor();
        }
        else
        {
            Debug.LogWarning("Purchase setup not defined for activity " + activity);
            SetAllInfo();
        }
	}

    /// <summary>
    /// Attempts a purchase
    /// Checks if the user has enough embers, spends them and records the purchased item
    /// </summary>
    /// <returns>True if the item was purchased, otherwise false</returns>
    public bool PurchaseItem()
    {
        // Compares against m_Price, which is only current after CalculatePrice has run. The check
        // is >=, so a balance equal to the price succeeds.
        if (EmberManager.Instance.CurrentEmbers >= m_Price)
        {
            EmberManager.Instance.SpendEmbers(m_ItemId, m_Price, m_Quantity);
			StableDataManager.Instance.BuyItem(m_ItemId, m_Activity, m_Quantity);
            // Observers receive the voiceover parameters chosen during setup, or an empty
            // dictionary if none were chosen.
            NotifyObservers(m_OnPurchaseVOData);
            Telemetry.PurchaseFunnel(m_ItemId);

			return true;
        }
		return false;
    }

    public void Refresh()
    {
        CalculatePrice();
    }

	/// <summary>
	/// Sets the message for the item.
	/// </summary>
	protected void SetAllInfo()
	{
		SetAllInfo(m_ItemId);
	}

	protected void SetAllInfo(string descId)
	{
		// The title key always uses the item id, while the description key uses descId.
		string titleKey = string.Format(TITLE_KEY, m_Activity.ToString(), m_ItemId);
		// The key itself is passed as the default, so a missing translation shows the raw key.
		m_ItemTitleText.UpdateText(LocalizationManager.Instance.GetLocalizedOrDefaultString(titleKey, titleKey));

		string descKey = string.Format(DESCRIPTION_KEY, m_Activity.ToString(), descId);
		m_ItemDescriptionText.UpdateText(LocalizationManager.Instance.GetLocalizedOrDefaultString(descKey, descKey));

		if (m_Shadow != null)
		{
			m_Shadow.SetActive(true);
		}

		// Must follow the description update, because MoveTitle reads the description's rendered
		// bounds.
		MoveTitle();
		CalculatePrice();
	}

	protected void MoveTitle()
	{
		Renderer textBounds = m_ItemDescriptionText.GetComponent<Renderer>();
		Renderer nameBounds = m_ItemTitleText.GetComponent<Renderer>();

		if (textBounds != null && nameBounds != null && m_TitleTextUpperLimit)
		{
			// Example: description top at 100, title half-height 15 and offset 20 give newY 135
			// and a title top of 150. The title moves only if 150 is below the upper limit;
			// otherwise it stays where it is.
			float newY = textBounds.bounds.max.y + nameBounds.bounds.extents.y + m_TitleTextYOffset;
			if (newY + nameBounds.bounds.extents.y < m_TitleTextUpperLimit.position.y)
			{
				Vector3 newPos = new Vector3(m_ItemTitleText.transform.position.x, newY, m_ItemTitleText.transform.position.z);
				m_ItemTitleText.transform.position = newPos;
			}
		}
	}

    protected void CalculatePrice()
    {
        // Example: original price 50 and quantity 1 give 50.
        m_Price = m_OriginalPrice * m_Quantity;
        m_ItemPriceText.UpdateText(m_Price.ToString());
        // Uses a strict >, so a price equal to the balance keeps the normal colour, matching the
        // >= in PurchaseItem.
        if (m_Price > EmberManager.Instance.CurrentEmbers)
        {
            TextMesh m = m_ItemPriceText.GetComponent<TextMesh>();
            m.color = m_DisableTextColor;
        }
        else
        {
            TextMesh m = m_ItemPriceText.GetComponent<TextMesh>();
            m.color = m_OriginalColor;
        }

        // Re-runs centring after the price text has changed length.
        if( m_AdjustToCenter != null )
            m_AdjustToCenter.AdjustVisuals();

    }

    protected void UpdateCounter()
    {
        CalculatePrice();
    }

	private void SetBrush()
    {
        SetAllInfo();
    }

    private void SetFood()
    {
        SetAllInfo();
    }

    private void SetDecor()
    {
        SetAllInfo();

        // The decoration voiceover is queued only while the user owns no decorations yet.
        if (!StableDataManager.Instance.HasUserPurchasedAnyDecorations())
        {
            m_OnPurchaseVOData = VoiceoverEventHandler.BuildParameters(DECORATION_PURCHASED_EVENT);
        }

        if (m_Shadow != null)
        {
            m_Shadow.SetActive(false); //currently no shadow for decors
        }
    }

    private void SetArmour()
    {
        // The item id string is converted to eArmourId to look up its enhancement.
        eArmourId.eEnhancement enhancement = eArmourId.GetArmourEnhancement((eArmourId)m_ItemId);

		//sets enhancement icon for item
        if (m_ArmourEnhancementIcon != null)
        {
            m_ArmourEnhancementIcon.gameObject.SetActive(true);
            // The enhancement name is turned into an asset name and placed into "Enhancement_{0}"
            // to pick the sprite.
            m_ArmourEnhancementIcon.SwitchSprite(string.Format(ENHANCEMENT_SPRITE_FORMAT, EnumExtensions.EnumToAssetName(enhancement.ToString())));
        }

		//sets the silhouette for the armour item
        string assetName = EnumExtensions.EnumToAssetName(eArmourId.GetBodyPart((eArmourId)m_ItemId).ToString());
        if (m_Silhouette != null)
        {
            m_Silhouette.gameObject.SetActive(true);
            m_Silhouette.SwitchSprite(string.Format(SILHOUETTE_SPRITE_FORMAT, assetName));
        }

        // Description keys are built from the enhancement name, so all armours with the same
        // enhancement share one description.
        SetAllInfo(enhancement.ToString());

        if (m_Shadow != null)
        {
            m_Shadow.SetActive(false); //currently no shadow for armours
        }

        //setting custom text properties
        if (ENHANCEMENT_TEXT_COLOUR.ContainsKey(enhancement))
        {
            m_ItemDescriptionText.SetTextColor(ENHANCEMENT_TEXT_COLOUR[enhancement]);
        }

        //placing the enhancement icon beside the description text
        Renderer descTextRend = m_ItemDescriptionText.GetComponent<Renderer>();
        Renderer enhancementIconRend = m_ArmourEnhancementIcon.GetComponent<Renderer>();

        Vector3 localPos = m_ArmourEnhancementIcon.transform.localPosition;
        // Puts the icon's centre left of the description's left edge by half the icon width plus
        // the offset.
        localPos.x = descTextRend.bounds.min.x - (enhancementIconRend.bounds.extents.x + MIN_ENHANCEMENT_ICON_OFFSET);

        List<char> descText = new List<char>(m_ItemDescriptionText.CurrentText.ToCharArray());
        // Lines are counted as newline characters plus one. For two newlines (three lines), the
        // icon's y becomes the text top minus one third of the half-height, near the first line.
        // Single-line text keeps the icon's current y.
        int nbLines = descText.FindAll(delegate (char x) { return x == '\n'; }).Count + 1;
        if (nbLines > 1)
        {
            localPos.y = descTextRend.bounds.max.y - (descTextRend.bounds.extents.y / nbLines);
        }

        m_ArmourEnhancementIcon.transform.localPosition = localPos;

        // Moves the description right by half the icon width plus half the offset. For example, an
        // icon 30 wide with offset 10 moves it by 20.
        m_ItemDescriptionText.transform.position += new Vector3((enhancementIconRend.bounds.size.x + MIN_ENHANCEMENT_ICON_OFFSET) / 2f, 0f, 0f);

        SetUpArmourPurchaseVO();
    }

    private Transform GetActivityAnchor(ActivityScrollableObject.eActivity activity)
	{
		switch(activity)
		{
		case ActivityScrollableObject.eActivity.ARMOR:
			return m_ArmorAnchor;
		case ActivityScrollableObject.eActivity.BRUSH:
			return m_BrushAnchor;
		case ActivityScrollableObject.eActivity.DECOR:
			return m_DecorAnchor;
		case ActivityScrollableObject.eActivity.FOOD:
			return m_FoodAnchor;
		}
		Debug.LogWarning("No anchor defined for activity " + activity);
		return transform;
	}

    private void SetUpArmourPurchaseVO()
    {
        // The character type is every segment except the last two, rejoined with "_". Segments a,
        // b, c, d give "a_b". With two or fewer segments, only the first segment is used.
        string[] idStrings = m_ItemId.Split(eArmourId.ID_SEPARATOR);
        string characterType = idStrings[0];
        for (int i = 1; i < idStrings.Length - 2; i++)
        {
            characterType += "_" + idStrings[i];
        }

        eArmourId.eEnhancement enhancementType = eArmourId.GetArmourEnhancement((eArmourId)m_ItemId);
        List<eArmourId> armoursOfType = eArmourId.GetCharacterArmours((eCharacterId)characterType, enhancementType);

		// The first-time armour voiceover takes precedence. The flag is set while the card is
		// being set up, before any purchase, so later cards skip this branch.
		if (!SaveManager.Instance.HasViewedArmourConfirmation && !SaveManager.Instance.ArmorFtuxComplete)
		{
			SaveManager.Instance.HasViewedArmourConfirmation = true;
            m_OnPurchaseVOData = VoiceoverEventHandler.BuildParameters(FIRST_TIME_ARMOUR_EVENT);
		}
		else if (StableDataManager.Instance.NumberOfArmoursPurchased(armoursOfType) == 0)
        {
			// Otherwise, when none of this character's armour of this enhancement is owned yet,
			// the voiceover is queued for the purchase.
			m_OnPurchaseVOData = VoiceoverEventHandler.BuildParameters(ARMOR_PURCHASED_EVENT, enhancementType);
        }
    }
}
