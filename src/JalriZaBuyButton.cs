using TMPro;
using UnityEngine;

public class JalrizaBuyButton : TelraTia.StoreFront.StoreBuyButton {
  [Header("Text Mesh Pro")]
  [SerializeField] private TextMeshPro m_DiscountTMPro = null;

#region INITIALIZATION METHODS

  protected override void Awake() {
    base.Awake();

    // With no current view the age gate is left as the base class set it.
    if (FlowManager.Instance.CurrentView != null) {
      // NOTE: The StoreBuyButton enables the AgeGate in the `ShowPrompt` Method, we need to disable it in the SETTINGS page.
      IsAgeGateEnabled = FlowManager.Instance.CurrentView.Key != "SETTINGS";
    }
  }

#endregion INITIALIZATION METHODS
#region EXTENDED METHODS

  protected override void UpdateBuyText(string text, string originalPrice, int discount) {
    base.UpdateBuyText(text, originalPrice, discount);

    if (m_DiscountTMPro != null && m_DiscountTMPro.gameObject.activeSelf) {
      // Only drawn when the discount object is active, for example "-25%" for a discount of 25.
      m_DiscountTMPro.SetText(string.Format("-{0}%", discount));
    }
  }

#endregion EXTENDED METHODS
}
