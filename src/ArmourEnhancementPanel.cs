/*
 * Shows one sprite slot per equipped armour, each switched to the sprite for that armour's
 * enhancement, and passes the distinct sprite names in use to an ArmourLegend. Initialize
 * registers the panel as an observer of the CharacterData, and each "CharacterDataUpdated"
 * notification rebuilds the slots through OnDataUpdated, which then shows the panel, or hides it
 * when nothing is equipped. Show and Hide store a single pending callback that
 * OnPanelAnimationComplete fires once, when the UIPanel animation ends. Enable and Disable gate
 * showing through m_CanShow, and the legend's scale callbacks start and stop the pulse on visible
 * slot icons. Enable reads m_CharacterData, so a successful Initialize must come first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmourEnhancementPanel : Observer {
    /// <summary>
    /// Maps each enhancement to the sprite name its slot switches to. OnDataUpdated deactivates the
    /// slot of an enhancement missing from this map, while the indexer in ShowNextEnhancementSprite
    /// throws KeyNotFoundException for one.
    /// </summary>
    protected static readonly Dictionary<eArmourId.eEnhancement, string> ENHANCEMENT_TO_SPRITE = new Dictionary<eArmourId.eEnhancement, string> {
        { eArmourId.eEnhancement.EMBER,   "Enhancement_Ember"  },
        { eArmourId.eEnhancement.HEART,   "Enhancement_Heart"  },
        { eArmourId.eEnhancement.PETAL,   "Enhancement_Petal"  },
        { eArmourId.eEnhancement.POWERUP, "Enhancement_Powerup"},
    };

    /// <summary>
    /// Seconds the iTween scale-up in ShowNextEnhancementSprite lasts.
    /// </summary>
    private const float SCALE_UP_TIME = 0.5f;

    [SerializeField]
    protected List<LandanoSprite> m_EnhancementSlots = new List<LandanoSprite>();
    /// <summary>
    /// Distinct sprite names of the equipped enhancements, in slot order, rebuilt by OnDataUpdated
    /// and handed to the legend.
    /// </summary>
    List<string> m_EnhancementSlotSpriteNames = new List<string>();

    [Header("Armour Legend")]
    [SerializeField] private ArmourLegend m_ArmourLegend;

    [SerializeField] private UIPanel m_UIPanel;
    /// <summary>
    /// Holds only one callback, so a second Show or Hide before the animation ends replaces the
    /// first callback, which then never runs.
    /// </summary>
    private UIPanel.PanelAnimationCompleteDelegate m_OnPanelAnimationComplete;

    private CharacterData m_CharacterData;

    /// <summary>
    /// Show does nothing while this is false, so a data update cannot reopen a panel that Disable
    /// has closed.
    /// </summary>
    private bool m_CanShow;

	//------------------------------------------------------------
	protected virtual void Awake() {
        if (m_UIPanel != null) {
            m_UIPanel.PanelAnimationComplete += OnPanelAnimationComplete;
        }

        if (m_ArmourLegend != null) {
            // The legend calls StopIconPulse when it starts shrinking and PulseIcons once it is
            // fully grown, so the slot icons pulse only while the legend is fully open.
            m_ArmourLegend.OnScaleDownBegin = StopIconPulse;
            m_ArmourLegend.OnScaleUpDone    = PulseIcons;
        }
    }

	//------------------------------------------------------------
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_UIPanel != null) {
            m_UIPanel.PanelAnimationComplete -= OnPanelAnimationComplete;
        }

        if (m_CharacterData != null) {
            // Stops notifications from reaching the destroyed panel.
            m_CharacterData.UnregisterObserver(this);
        }

        if (m_ArmourLegend != null) {
            m_ArmourLegend.OnScaleDownBegin = null;
            m_ArmourLegend.OnScaleUpDone    = null;
        }
    }

	//------------------------------------------------------------
	public virtual void Initialize(CharacterData characterData) {
        if (characterData != null) {
            m_CharacterData = characterData;
            m_CharacterData.RegisterObserver(this);

            // Builds the slots at once from the current data instead of waiting for the first
            // notification.
            OnDataUpdated();
        }
    }

	//------------------------------------------------------------
	public virtual void Enable(UIPanel.PanelAnimationCompleteDelegate onComplete = null) {
        m_CanShow = true;
        // With no armour equipped the panel stays as it is, and onComplete is called at once with
        // false.
        if (m_CharacterData.EquippedArmours.Count > 0) {
            Show(onComplete);
        }
        else if (onComplete != null) {
            onComplete(false);
        }
    }

	//------------------------------------------------------------
	public virtual void Disable(bool immediate = false, UIPanel.PanelAnimationCompleteDelegate onComplete = null) {
        m_CanShow = false;
        if (immediate) {
            // This path leaves the panel and legend objects active and never calls onComplete.
            HideImmediate();
        }
        else {
            // Delegates run in the order they were added, so the panel and legend objects are
            // deactivated before the caller's onComplete runs. Adding a null onComplete leaves the
            // delegate unchanged.
            UIPanel.PanelAnimationCompleteDelegate internalOnComplete = 
                (bool isHidden) => { 
                    SetEnableEnhancements(false);
                };
            
            internalOnComplete += onComplete;
            Hide(internalOnComplete);
        }
    }

	//------------------------------------------------------------
	public void HideSprites() {
        // Turns off every slot renderer so ShowNextEnhancementSprite can reveal the slots one at a
        // time.
        for (int i = 0; i < m_EnhancementSlots.Count; ++i) {
            m_EnhancementSlots[i].MeshRenderer.enabled = false;
        }
    }

	//------------------------------------------------------------
    public void ShowNextEnhancementSprite(eArmourId.eEnhancement enhancement) {
        Vector3 originalScale = Vector3.one;

        for (int i = 0; i < m_EnhancementSlots.Count; ++i) {
            // Picks the first slot that shows this enhancement's sprite and whose renderer is
            // still off. With two HEART slots, the first call reveals the lower index and the
            // second call reveals the other. If every matching slot is already visible, nothing
            // happens.
            if (m_EnhancementSlots[i].CurrentSprite == ENHANCEMENT_TO_SPRITE[enhancement] &&
                !m_EnhancementSlots[i].MeshRenderer.enabled) {
                // Keeps the authored scale, collapses the slot to zero, then tweens back to that
                // scale with easeOutBack, which overshoots slightly before settling. The break
                // below limits each call to one slot.
                originalScale = m_EnhancementSlots[i].transform.localScale;
                m_EnhancementSlots[i].transform.localScale = Vector3.zero;
                m_EnhancementSlots[i].MeshRenderer.enabled = true;

                iTween.ScaleTo(m_EnhancementSlots[i].gameObject, iTween.Hash (
                    "scale", originalScale, "time", SCALE_UP_TIME, "easetype", iTween.EaseType.easeOutBack));

                break;
            }
        }
    }

	//------------------------------------------------------------
    // Helper methods
	//------------------------------------------------------------
	protected void Show(UIPanel.PanelAnimationCompleteDelegate onComplete = null) {
        if (m_CanShow) {
            // Reactivates the objects first, since Hide's completion callback and the
            // empty-equipment case in OnDataUpdated deactivate them.
            SetEnableEnhancements(true);
            m_ArmourLegend.SetEnabled(true);

            // If the panel is already visible or there is no UIPanel, the callback fires at once
            // with false, which matches its isHidden argument.
            if (m_UIPanel != null && m_UIPanel.IsHidden) {
                m_OnPanelAnimationComplete = onComplete;
                m_UIPanel.Show(true, true);
            }
            else if (onComplete != null) {
                onComplete(false);
            }
        }
    }

	//------------------------------------------------------------
	protected void Hide(UIPanel.PanelAnimationCompleteDelegate onComplete = null) {
        // Mirrors Show: a panel that is already hidden, or missing, calls the callback at once
        // with true.
        if (m_UIPanel != null && !m_UIPanel.IsHidden) {
            m_ArmourLegend.SetEnabled(false);
            m_OnPanelAnimationComplete = onComplete;
            m_UIPanel.Hide(true, true);
        }
        else if (onComplete != null) {
            onComplete(true);
        }
    }

	//------------------------------------------------------------
	protected void HideImmediate() {
        if (m_UIPanel != null) {
            m_UIPanel.HideImmediate();
        }
    }

	//------------------------------------------------------------
	protected virtual void OnDataUpdated() {
        m_EnhancementSlotSpriteNames.Clear();

        LandanoSprite slotSprite = null;
        for (int i = 0; i < m_EnhancementSlots.Count; ++i) {
            slotSprite = m_EnhancementSlots[i];

            // Slot i shows armour i, and slots beyond the equipped count are deactivated. For
            // example, with three slots and two armours, slot 2 is turned off.
            if (m_CharacterData.EquippedArmours.Count > i) {
                eArmourId.eEnhancement enhancement = eArmourId.GetArmourEnhancement(m_CharacterData.EquippedArmours[i]);

                if ( ENHANCEMENT_TO_SPRITE.ContainsKey(enhancement) ) {
                    slotSprite.gameObject.SetActive(true);
                    slotSprite.SwitchSprite( ENHANCEMENT_TO_SPRITE[enhancement] );

                    // Skips duplicates, so two PETAL armours add "Enhancement_Petal" once and the
                    // legend lists each icon only once.
                    if (!m_EnhancementSlotSpriteNames.Contains( ENHANCEMENT_TO_SPRITE[ enhancement ] ) ) {
                        m_EnhancementSlotSpriteNames.Add( ENHANCEMENT_TO_SPRITE[ enhancement ] );
                    }
                }
                else {
                    slotSprite.gameObject.SetActive(false);
                }
            }
            else {
                slotSprite.gameObject.SetActive(false);
            }
        }

        if (m_ArmourLegend != null) {
            m_ArmourLegend.NewArmourEquiped( m_EnhancementSlotSpriteNames );
        }
        
        if ( m_CharacterData.EquippedArmours.Count == 0 ) {
            // When nothing is equipped, the panel object is deactivated after the hide finishes.
            // If the panel is already hidden, the lambda runs at once.
            Hide( (bool isHidden) => { this.m_UIPanel.gameObject.SetActive( false ); } );
        }
        else {
            // Has no effect while m_CanShow is false.
            Show();
        }
    }

    //------------------------------------------------------------
    protected void PulseIcons() {
        Pulse pulse = null;
        for (int i = 0; i < m_EnhancementSlots.Count; ++i) {
            // Only slots whose renderer is on get a pulse, so icons hidden by HideSprites and not
            // yet revealed stay still.
            if (m_EnhancementSlots[i].MeshRenderer.enabled) {
                pulse = m_EnhancementSlots[i].GetComponentInChildren<Pulse>();
                if (pulse != null) {
                    pulse.IsEnabled = true;
                }
            }
        }        
    }

    //------------------------------------------------------------
    protected void StopIconPulse() {
        Pulse pulse = null;
        for (int i = 0; i < m_EnhancementSlots.Count; ++i) {
            if (m_EnhancementSlots[i].MeshRenderer.enabled) {
                pulse = m_EnhancementSlots[i].GetComponentInChildren<Pulse>();
                if (pulse != null) {
                    pulse.IsEnabled = false;
                }
            }
        }
    }

    //------------------------------------------------------------
    private void OnPanelAnimationComplete(bool isHidden) {
        // Clears the callback after firing it, so a later animation does not run it again.
        if (m_OnPanelAnimationComplete != null) {
            m_OnPanelAnimationComplete(isHidden);
            m_OnPanelAnimationComplete = null;
        }
    }

    //------------------------------------------------------------
    //------------------------------------------------------------
    public override void OnNotify (ISubject aSubject, object aArgs) {
        base.OnNotify (aSubject, aArgs);

        // Reacts only to its own CharacterData and to the exact "CharacterDataUpdated" string.
        if (aSubject == m_CharacterData && aArgs is string) {
            string message = aArgs as string;
            if (message.CompareTo("CharacterDataUpdated") == 0) {
                OnDataUpdated();
            }
        }
    }

    //------------------------------------------------------------
    //------------------------------------------------------------
    void SetEnableEnhancements(bool isActive)
    {
        // Switches the panel object and the legend object together.
        m_UIPanel.gameObject.SetActive(isActive);
        m_ArmourLegend.gameObject.SetActive(isActive);
    }
}
