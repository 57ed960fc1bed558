/*
 * Tray entry for one brush. Its item id comes from the serialized brush id and its cleaning
 * multiplier from configuration. Its sprites are tinted with colours from a multi-colour ramp
 * material. That material is static, so the first SetColourRamp call across all instances fixes
 * it, and any instance's OnDestroy clears it.
 */
using UnityEngine;

/// <summary>
/// Implements the Scroll data for the brush items. This contains info about the ramp mats
/// which are loaded off the brush games controler's manager and set on load.
/// </summary>
public class BrushTrayDataItem : StableBaseTrayItem
{
    private const string MULTI_RAMP_PATH = "TelraTia/Color Ramp Alpha Multi";
    protected const string RAMP_PROPERTY = "_RampTex";
    protected const string BRUSH_VALUE = "{0}_BrushSpeedMultiplier";
	/// <summary>
	/// Each brush owns a block of three consecutive ramp colours out of 22.
	/// </summary>
	private const int NUMBER_OF_RAMPS = 22;
	private const int NUMBER_OF_RAMPS_PER_BRUSH = 3;
	
	[Header("Ramp")]
	[SerializeField]
	protected int m_RampIndex = 0;
    [TypeSafeEnumAttribute(typeof(eBrushId))]
    [SerializeField]
    protected string m_BrushId = (string)eBrushId.DEFAULT;
    protected float m_CleaningMultiplierValue = 0f;

    protected static Material m_RampMaterial = null;
    
    public float CleaningMultiplierValue
    {
        get { return m_CleaningMultiplierValue; }
    }
    
    protected void Awake()
    {
        m_ItemId = m_BrushId;
    }

    void OnDestroy()
    {
        m_RampMaterial = null;
    }

	public override void Initialize( ActivityScrollableObject.eActivity activity, eCharacterId character )
    {
        m_Activity = activity;
        m_CharacterId = character;
		SetEmberCost();
		
        SetCleaningValue();

		// Unpurchased brushes cannot be dragged out of the tray.
		if ( m_IsPurchased == false )
		{
			m_IsDraggable = false;
		}
	}

	public void BackIntoContainer()
	{
		m_StableItem.UnSelectItem();
	}
	
	public void SetColourRamp( Material ramMat )
	{
		if (m_StableItem.ItemSprites.Count > 0 )
		{
            if ( m_RampMaterial == null )
            {
                m_RampMaterial = ramMat;
            }

            // Sprite i uses ramp colour offset + i. For example, m_RampIndex 2 gives offset 6, so
            // three sprites get colours 6, 7 and 8 of 22.
            int rampIndexOffset = m_RampIndex * NUMBER_OF_RAMPS_PER_BRUSH;
            Color rampColor = Color.white;
            for (int i = 0; i < m_StableItem.ItemSprites.Count; i++)
            {
                rampColor = GenericFunctions.GetMultiColorRampColor(rampIndexOffset + i, NUMBER_OF_RAMPS);
                m_StableItem.ItemSprites[i].color = rampColor;
                m_StableItem.ItemSprites[i].GetComponentInChildren<Renderer>().sharedMaterial = m_RampMaterial;
            }

			m_StableItem.FillSpriteList();

            if (m_Selected)
            {
                m_StableItem.ItemSelectedPurchased();
            }
		}
	}
	
	protected override void OnSelection() 
	{
		m_StableItem.ChangeContainerAlpha( 1f );
	}

    /// <summary>
    /// Looks up "&lt;brushId&gt;_BrushSpeedMultiplier" and falls back to the default brush's key.
    /// The value stays -1 if neither key exists.
    /// </summary>
    private void SetCleaningValue()
    {
        // Check to see if the brush has its own speed multiplier
        float val = ConfigurationManager.Instance.GetFloatValue( string.Format(BRUSH_VALUE, m_BrushId), -1f );

        // If the value doesn't exist set to default
        if (val == -1f)
        {
            val = ConfigurationManager.Instance.GetFloatValue(string.Format(BRUSH_VALUE, eBrushId.DEFAULT), -1f);
        }

        m_CleaningMultiplierValue = val;
    }
}
