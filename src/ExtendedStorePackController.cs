/*
 * Store pack controller that can be given a pack name at runtime and redraws its visuals then and
 * again when Swrve finishes initializing. It also builds a readable summary of the matching store
 * product.
 */
using TelraTia.Extensions;
using TelraTia.StoreFront;
using TelraTia.UnityIAP;
using TelraTia.UnityIAP.Products;
using UnityEngine;

public class ExtendedStorePackController : StorePackController {
#region INITIALIZATION METHODS

  protected override void Start () {
    base.Start();

    // Redraws the pack once Swrve is ready; OnDestroy removes this handler so a destroyed pack is
    // not called.
    SwrveComponent.m_OnSwrveInitialized += UpdatePackVisual;
  }

  protected override void OnDestroy () {
    base.OnDestroy();
    SwrveComponent.m_OnSwrveInitialized -= UpdatePackVisual;
  }

#endregion INITIALIZATION METHODS

#region EXTENDED METHODS

  /// <summary>
  /// The name must be set before the redraw, since the visuals depend on PackName.
  /// </summary>
  public void InitializePack (string packName) {
    PackName = packName;
    UpdatePackVisual();
  }

  /// <summary>
  /// Returns a multi-line text report of the product's type, purchase state, sale and discount
  /// data, locale and prices, or a not-found message when Store has no product by that name.
  /// </summary>
  public string PackInfo () {
    StoreProduct product = Store.Instance.GetProduct(PackName);
    string info = string.Empty;

    if (product == null) {
      info += "Product: " + PackName + " could not be found!";
    }
    else {
      info += product.StoreSpecificID;
      info += "\n    - Type: " + product.Type;
      info += "\n    - Is Purchasable: " + product.IsPurchasable;
      info += "\n    - Is Purchased: " + product.IsPurchased;
      info += "\n    - Purchase Count: " + product.PurchaseCount;
      info += "\n    - Is On Sale: " + product.IsOnSale;
      info += "\n    - Country Code: " + product.Locale.CountryCode;
      info += "\n    - Show Discount: " + product.ShouldDisplayDiscounts;
      info += "\n    - Discount %: " + product.DiscountPercentage;
      info += "\n    - Original Price: " + product.OriginalPriceString;
      info += "\n    - Current Price: " + product.PriceString;
    }

    return info;
  }

#endregion EXTENDED METHODS
}
