using System;
using UnityEngine;
using TelraTia.StoreFront;
using TelraTia.VirtualCurrencies;

/// <summary>
/// Class to keep track of embers earned and spent.
/// </summary>
public class EmberManager
{
    /// <summary>
    /// The save key and the cloud key built from it in CreateFunds identify existing saves.
    /// Renaming it loses players' balances.
    /// </summary>
    private const string EMBERS_SAVE_KEY = "EmbersSaveKey";

    /// <summary>
    /// This cap stays below int.MaxValue, so the int casts in CurrentEmbers and BuyEmbers cannot
    /// overflow.
    /// </summary>
    private const int MAX_AMOUNT = 999999999;
    private const int MIN_AMOUNT = 0;
    /// <summary>
    /// Subscriptions are forwarded straight to the funds object, so handlers get the IFunds itself
    /// and read the amount from it.
    /// </summary>
    public event Action<IFunds> EmbersChanged
    {
        add
        {
            m_Embers.AmountChanged += value;
        }
        remove
        {
            m_Embers.AmountChanged -= value;  
        }
    }

    public int CurrentEmbers
    {
        get
        {
            // The balance is stored as a float and truncated to an int here; for example, 12.9
            // reads as 12.
            return (int)m_Embers.GetAmount();
        }
    }

    // assets
    private IFunds m_Embers;


    private static EmberManager m_Instance = null;

    /// <summary>
    /// Returns the instance of the ember manager
    /// </summary>
    public static EmberManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                // The instance is created lazily and without locking, so it is meant for
                // main-thread use only.
                m_Instance = new EmberManager();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// True if the ember manager instance has not been created yet
    /// </summary>
    public static bool IsInstanceNull
    {
        get
        {
            return m_Instance == null;
        }
    }

    /// <summary>
    /// Keeps track of th amount of embers the user has
    /// </summary>
    private EmberManager()
    {
		m_Embers = CreateFunds<Embers>();
		// Creating the instance also subscribes to store purchases. Purchases completed before the
		// first access are not credited by this handler, which is what PrewarmInstance is for.
		StoreFrontUnityIAPUtility.Instance.PurchaseSucceeded += BuyEmbers;
    }

    ~EmberManager()
    {
        // The finalizer runs on the GC thread; while the store still holds the BuyEmbers delegate,
        // this instance stays reachable.
        StoreFrontUnityIAPUtility.Instance.PurchaseSucceeded -= BuyEmbers;
    }

	/// <summary>
	/// Forces the creation of the Ember Manger Instance
	/// </summary>
	public static void PrewarmInstance()
	{
		if(IsInstanceNull)
		{
			m_Instance = new EmberManager();
		}
	}

    /// <summary>
    /// Sets the current embers home user has
    /// This function is directly responsible to updating the users save file and the UI in the arcade
    /// Please try this function only once. Arbitrary calls to this function will disrupt the consistency of data stored in the save files.
    /// </summary>
    /// <param name="totalEmbers"></param>
    public void SetTotalEmbers(float totalEmbers)
    {
		m_Embers.SetAmount(totalEmbers);

    }

    /// <summary>
    /// Spends embers and updates the save file to reflect the purchase.
    /// </summary>
    /// <param name="itemPurchased"></param>
    /// <param name="amountSpent"></param>
    /// <param name="quantityOfItemPurchased"></param>
    public void SpendEmbers(string itemPurchased, float amountSpent, int quantityOfItemPurchased)
    {
        // The trailing 0 is passed through unchanged to SpendCurrency.
        m_Embers.SpendCurrency(itemPurchased, amountSpent, quantityOfItemPurchased, 0);
    }

    /// <summary>
    /// Allows the developer to give embers to the user outside of purchasing them.
    /// This function is directly responsible to updating the users save file and the UI in the arcade
    /// Please try this function only once in the applications code. Arbitrary calls to this function will disrupt the consistency of data stored in the save files.
    /// </summary>
    /// <param name="giveLocation"></param>
    /// <param name="amountGiven"></param>
    public void GiveEmbers(string giveLocation, float amountGiven)
    {
        m_Embers.GiveCurrency(giveLocation, amountGiven);
    }

    private static IFunds CreateFunds<T>() where T: ICurrency
    {
        // The cloud key is "EmbersSaveKey.Embers", taken from the key and the currency type name.
        // It uses typeof(Embers), not T, so the key stays the same for any T.
        SaveManager.Instance.AddCloudKey(string.Format("{0}.{1}", EMBERS_SAVE_KEY, typeof(Embers).Name), false);
        Funds<T> funds = new Funds<T>(EMBERS_SAVE_KEY)
        {
            MaxAmount = MAX_AMOUNT,
            MinAmount = MIN_AMOUNT
        };
        return funds;
    }

    private void BuyEmbers(string productID)
	{
        // Products that map to zero or fewer embers, such as other store items, are ignored.
        int purchaseAmount = (int)ProductExchange.GetValue<Embers>(productID).GetAmount();
        if(purchaseAmount > 0)
        {
            // The amount credited comes from ProductExchange, not from the price; the price is
            // only passed along for recording.
            m_Embers.BuyCurrency(productID, purchaseAmount, StoreFrontUnityIAPUtility.Instance.GetPrice(productID), (int)PurchaseType.Standard, 0);
        }
	}

}
