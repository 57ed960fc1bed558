/*
 * Represents one ember pack entry in the store scroller: at Start it takes its ember amount from
 * ProductExchange and shows it as text, and it forwards its ad button press to whoever set
 * OnAdButtonPressed, passing itself. Its store pack controller is looked up lazily among its
 * children and used for pack comparison and observer registration; without one, those calls do
 * nothing or return false.
 */
using System;
using UnityEngine;
using TMPro;
using TelraTia.StoreFront;
using TelraTia.VirtualCurrencies;

public class EmberStoreScrollDataItem : ScrollDataItem
{
    #region Static Data

    /// <summary>
    /// With an amount of 20 this shows x 20.
    /// </summary>
    private const string EMBER_AMOUNT_FORMAT = "x {0}";

    #endregion Static Data

    #region Inspector Variables

    [SerializeField]
    protected TextMeshPro m_EmberAmountText;

    [Header("Ad Button")]
    [SerializeField]
    private UIButton m_AdButton;

    [Header("Embers")]
    [SerializeField]
    protected int m_EmberAmount = 20;

    private Action<EmberStoreScrollDataItem> m_OnAdButtonPressed;

    #endregion Inspector Variables

    #region Member Variables

    private ExtendedStorePackController m_EmberStorePack;

    #endregion Member Variables

    #region Properties

    public int EmberAmount
    {
        get { return m_EmberAmount; }
    }

    public Action<EmberStoreScrollDataItem> OnAdButtonPressed
    {
        set { m_OnAdButtonPressed = value; }
        get { return m_OnAdButtonPressed; }
    }

    /// <summary>
    /// Cached after the first successful lookup; while none is found, each access searches the
    /// children again.
    /// </summary>
    protected ExtendedStorePackController EmberStorePack
    {
        get
        {
            if (m_EmberStorePack == null)
            {
                m_EmberStorePack = GetComponentInChildren<ExtendedStorePackController>();
            }

            return m_EmberStorePack;
        }
    }

    #endregion Properties

    #region Public Functions

    protected void Start()
    {
        GetCorrectPrices();

        if (m_AdButton != null)
        {
            m_AdButton.ButtonFiredResponse += OnButtonFired;
        }
    }

    protected void OnDestroy()
    {
        if (m_AdButton != null)
        {
            m_AdButton.ButtonFiredResponse -= OnButtonFired;
        }
    }

    public bool IsPackEqual(StorePackController storePack)
    {
        if (EmberStorePack != null && storePack != null)
        {
            // Packs match by PackName; a missing controller on either side never matches.
            return EmberStorePack.PackName.CompareTo(storePack.PackName) == 0;
        }

        return false;
    }

    public void RegisterStorePackObserver(IObserver observer)
    {
        if (EmberStorePack != null)
        {
            EmberStorePack.RegisterObserver(observer);
        }
    }

    public void UnregisterStorePackObserver(IObserver observer)
    {
        if (EmberStorePack != null)
        {
            EmberStorePack.UnregisterObserver(observer);
        }
    }
    #endregion Public Functions

    #region Private Functions

    private void GetCorrectPrices()
    {
        if (EmberStorePack == null)
        {
            // Without a store controller the amount is looked up by ItemId, otherwise by the
            // controller's PackName; either way it replaces the inspector default and is cast to
            // int.
            m_EmberAmount = (int)ProductExchange.GetValue<Embers>(ItemId).GetAmount();
        }
        else
        {
            m_EmberAmount = (int)ProductExchange.GetValue<Embers>(EmberStorePack.PackName).GetAmount();
        }

        if (m_EmberAmountText != null)
        {
            m_EmberAmountText.text = string.Format(EMBER_AMOUNT_FORMAT, m_EmberAmount);
        }
    }

    private void OnButtonFired()
    {
        // Does nothing when no listener has been set.
        if (m_OnAdButtonPressed != null)
        {
            m_OnAdButtonPressed(this);
        }
    }

    #endregion Private Functions
}
