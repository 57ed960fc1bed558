using TelraTia.Extensions;
using JalriZa.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Carousel item for a character that can be locked: it shows an ember or real-money price and
/// opens the store instead of starting a run.
/// </summary>
public class LockableCarouselScrollDataItem : CarouselScrollDataItem {
  private const float FADE_IN_TIME = 1.6f;

  private const string EMBER_PRICE = "EmberPurchaseAmount_{0}";

  [Header("Locked")]
  [SerializeField] private GameObject m_LockVisual = null;
  [SerializeField] private ParticleSystem m_ParticlesOnUnlock = null;
  [SerializeField] private AudioClip m_UnlockSFX = null;

  [SerializeField] private GameObject m_EmberPriceObject = null;
  [SerializeField] private GameObject m_RealMoneyPrice = null;

  private bool m_IsUnlocking = false;
  private bool m_IsCentered = false;
  private int m_EmberCost = 0;

  /// <summary>
  /// Read live each time, so lock state follows the store and save data with nothing cached.
  /// </summary>
  public bool IsLocked { get { return CharacterId.IsItemLocked(); } }
  public bool IsCentered { get { return m_IsCentered; } }
  private float PRICE_FADE_TIME = 0.3f; // NOTE: the amount of time to fade the prices in and out (in seconds)

  // NOTE: holds all the renderers so we can fade them in and out all at once
  private List<Renderer> m_EmberPriceRenderers = new List<Renderer>();
  private List<Renderer> m_RealMoneyPriceRenderers = new List<Renderer>();

  // NOTE: we need this to go to the store
  public int EmberCost { get { return m_EmberCost; } }

#region CAROUSEL ITEM METHODS

  public override void Initialize(int index) {
    base.Initialize(index);

    // NOTE: add the renderers to the collections. kind of janky but it works.
    if(m_EmberPriceObject != null) {
      m_EmberPriceRenderers.Clear();
      m_EmberPriceRenderers.AddRange(m_EmberPriceObject.GetComponentsInChildren<Renderer>());
    }
    if (m_RealMoneyPrice != null) {
      m_RealMoneyPriceRenderers.Clear();
      m_RealMoneyPriceRenderers.AddRange(m_RealMoneyPrice.GetComponentsInChildren<Renderer>());
    }

    // NOTE: because initialize calls MoveBackward you can never have unlocked only the centered item
    UpdateLock();
  }

  /// <summary>
  /// A locked character never moves forward; it only plays its "choose me" line and is marked
  /// centered so that a tap opens the store.
  /// </summary>
  public override void MoveForward(bool immediate = false, bool startNameVo = true) {
    if (!IsLocked) {
      base.MoveForward(immediate, startNameVo);
    }
    else {
      if (startNameVo || !SaveManager.Instance.HasViewedStable) {
        StartNameTimer();
      }

      Behaviour.PlayChooseMe();
      m_IsCentered = true;
    }
  }

  public override void MoveBackward(bool immediate = false) {
    base.MoveBackward(immediate);

    if (IsLocked) {
      m_IsCentered = false;
    }
  }

#endregion CAROUSEL ITEM METHODS
#region LOCK METHODS

  /// <summary>
  /// While m_IsUnlocking is set, UpdateLock skips this item so the lock visual is not shown again
  /// during the fade. The fade takes FADE_IN_TIME, which is 1.6 seconds.
  /// </summary>
  public void StartUnlockingSequence(bool isCentered) {
    m_IsUnlocking = true;
    m_IsCentered = isCentered;

    // Expects m_LockVisual to be assigned; it is used without a null check here.
    this.StartStoppableCoroutine(new List<Renderer>(m_LockVisual.GetComponentsInChildren<Renderer>()).FadeRenderer(0, FADE_IN_TIME, OnUnlockingSequenceDone));

    if (m_ParticlesOnUnlock != null) {
      m_ParticlesOnUnlock.Play();
    }

    // The sound is skipped if it is already playing, so when several characters unlock together it
    // is heard only once.
    if (m_UnlockSFX != null && !AudioManager.Instance.IsSFXPlaying(m_UnlockSFX)) {
      AudioManager.Instance.PlaySFX(m_UnlockSFX);
    }

    if (m_IsCentered) {
      // NOTE: We need to start the timer here the second time because OnUnlockingSequenceDone is called after and resets the timer
      OnTimerInactivityDone();
    }
  }

  public void UpdateLock() {
    if (m_IsUnlocking) {
      return;
    }

    if (IsLocked) {
      SetAsLocked();
    }
    else {
      SetAsUnlocked();
    }
  }

  protected override void OnStartGameButtonFired() {
    if (!IsLocked) {
      base.OnStartGameButtonFired();
    }
    else if (m_IsCentered) {
      Dictionary<string, object> dict = new Dictionary<string, object>();
      dict.Add("CHARACTER_ID", m_CharacterId);

      // NOTE: If we are going to the store from a locked character, then it's an adventure story
      if (m_EmberPriceObject != null && m_EmberPriceObject.activeInHierarchy) {
        dict.Add("EMBER_STORE", m_EmberCost);
      }

      // From the main menu the store opens in place. Any other view loads the store scene
      // additively.
      if (FlowManager.Instance.CurrentView is MainMenuView) {
        // NOTE: start fading out the prices so the fade visual doesn't look janky & set it to inactive
        this.StartStoppableCoroutine(m_EmberPriceRenderers.FadeRenderer(0f, PRICE_FADE_TIME));
        this.StartStoppableCoroutine(m_RealMoneyPriceRenderers.FadeRenderer(0f, PRICE_FADE_TIME));

        (FlowManager.Instance.CurrentView as MainMenuView).GoToStorePage(dict);

        // NOTE: TEMP FIX FOR OVERLAY VISUAL NOT SHOWING UP
        SingletonComponent<TouchManager>.Instance.IsHandlingTouches = false;

        return;
      }

      FlowManager.Instance.TriggerAction("GO_TO_STORE", dict, null, LoadSceneMode.Additive);
    }
  }

  protected virtual void SetAsLocked() {
    if (m_LockVisual != null) {
      m_LockVisual.SetActive(true);
    }

    // Ember characters get a new cost and label each time, because the cost may change after an
    // update.
    if (m_CharacterId.IsPurchasedWithEmbers()) {
      if (m_EmberPriceObject != null) {
        m_EmberCost = m_CharacterId.GetEmberCost();

        TextMesh priceText = m_EmberPriceObject.GetComponentInChildren<TextMesh>();

        if (priceText != null) {
          priceText.text = m_EmberCost.ToString();
        }

        m_EmberPriceObject.SetActive(true);

        AdjustToCenter priceVisuals = m_EmberPriceObject.GetComponent<AdjustToCenter>();

        if (priceVisuals != null) {
          priceVisuals.AdjustVisuals();
        }

        // NOTE: fade in the price only if they weren't fading in beforehand
        if (m_EmberPriceRenderers.Count > 0) {
          // Only the first renderer's alpha is checked. An alpha of 0 means the price was faded
          // out, so all the price renderers fade back in.
          if (m_EmberPriceRenderers[0].material.color.a == 0) {
            this.StartStoppableCoroutine(m_EmberPriceRenderers.FadeRenderer(1f, PRICE_FADE_TIME));
          }
        }
      }
    }
    else if (m_EmberPriceObject != null && m_RealMoneyPrice != null) {
      // NOTE: enable the IRL price, disable the Ember Price
      m_EmberPriceObject.SetActive(false);
      m_RealMoneyPrice.SetActive(true);

      // NOTE: fade in the price only if they weren't fading in beforehand
      if (m_RealMoneyPriceRenderers.Count > 0) {
        if (m_RealMoneyPriceRenderers[0].material.color.a == 0) {
          this.StartStoppableCoroutine(m_RealMoneyPriceRenderers.FadeRenderer(1f, PRICE_FADE_TIME));
        }
      }
    }
  }

  protected virtual void SetAsUnlocked() {
    if (m_LockVisual != null) {
      m_LockVisual.SetActive(false);
    }
  }

  /// <summary>
  /// The centered character now moves forward normally, since it is no longer locked. m_IsCentered
  /// is cleared after that.
  /// </summary>
  protected void OnUnlockingSequenceDone() {
    m_IsUnlocking = false;

    SetAsUnlocked();

    if (m_IsCentered) {
      MoveForward(immediate: false, startNameVo: true);
      m_IsCentered = false;
    }
  }

#endregion LOCK METHODS
}
