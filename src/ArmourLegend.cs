/*
 * Runs a touchable legend that grows and shrinks a panel and pulses the icons of equipped
 * enhancements while the panel is fully open. Touches set m_IsShowing, either toggling it on a tap
 * or holding it while pressed. Update moves the panel's x and y scale toward 1 or 0 and fires
 * OnScaleUpDone when the panel reaches full size and OnScaleDownBegin on the first frame of
 * shrinking. NewArmourEquiped chooses which icons pulse by matching sprite names.
 * SetEnabled(false) blocks touches and starts closing. A touch that leaves the legend showing
 * notifies observers with FORCE_FINISH_ACTIVITY_FTUX.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmourLegend : Subject, ITouchable {
    /// <summary>
    /// Scale units per second: at 10, a full open or close takes about 0.1 seconds.
    /// </summary>
    private const float SCALE_SPEED = 10f;
    /// <summary>
    /// Extra x shift that places the asterisk further left of the footnote.
    /// </summary>
    private const float ASTERISK_OFFSET = -10f;

    [Header("Legend Panel")]
    [SerializeField] private Transform m_LegendPanel;

    private bool m_IsShowing;

    [Header("Footnote")]
    [SerializeField] private Renderer m_FootnoteRenderer;

    [SerializeField] private Renderer m_FootnoteAsterisk;

    [Header("Armour Legend Icons")]
    [SerializeField]
    private List<LandanoSprite> m_ArmourIcons = new List<LandanoSprite>();
    /// <summary>
    /// The subset of m_ArmourIcons whose sprite matches an equipped name; only these icons pulse.
    /// </summary>
    private List<LandanoSprite> m_ArmourIconsEquiped = new List<LandanoSprite>();

    /// <summary>
    /// A tap toggles the legend, but m_HoldToShow takes priority when it is set.
    /// </summary>
    [SerializeField]
    private bool m_ShowOnTouchDown = true;
    [Header("Touch Behaviour")]
    [SerializeField]
    private bool m_HoldToShow;
    [SerializeField]
    private bool m_SwallowsTouches;

    [Header("SFX")]
    [SerializeField]
    private AudioClip m_TapSFX;

    [Header("Touch Functionality")]
    [SerializeField]
    private TouchHandler.Priority m_TouchPriority = TouchHandler.Priority.Medium;
    [SerializeField]
    private bool m_HandleMultipleTouches = true;
    private TouchableComponent m_TouchableComponent;

    /// <summary>
    /// Only x and y are animated, and z stays at 1.
    /// </summary>
    private Vector3 m_CurrentScale = Vector3.one;

    private bool m_IsEnabled;

    /// <summary>
    /// True from the moment the panel reaches full size until its first shrinking frame. It makes
    /// each callback fire once per open or close, and tells NewArmourEquiped whether to start
    /// pulsing the new set right away.
    /// </summary>
    private bool m_ScalingIcons;
    private System.Action m_OnScaleUpDone;
    public System.Action OnScaleUpDone {
        set { m_OnScaleUpDone = value; }
    }

    private System.Action m_OnScaleDownBegin;
    public System.Action OnScaleDownBegin {
        set { m_OnScaleDownBegin = value; }
    }

    //------------------------------------------------------------
    void Awake() {
        RegisterTouchComponent();

        // Passing true includes inactive children, so hidden texts are refreshed as well.
        LocalizedText[] localizedTexts = GetComponentsInChildren<LocalizedText>(true);
        foreach (LocalizedText text in localizedTexts) {
            text.RefreshText();
        }

        if (m_FootnoteRenderer != null && m_FootnoteAsterisk != null) {
            Vector3 position = m_FootnoteAsterisk.transform.localPosition;
            // Aligns the asterisk with the footnote's left edge: the footnote's local x minus its
            // half-width, minus the asterisk's half-width, minus 10 more. Example: footnote at 100
            // with extents 40 and asterisk extents 5 gives 100-40-5-10 = 45.
            position.x = m_FootnoteRenderer.transform.localPosition.x - m_FootnoteRenderer.bounds.extents.x;
            position.x += -m_FootnoteAsterisk.bounds.extents.x + ASTERISK_OFFSET;
            m_FootnoteAsterisk.transform.localPosition = position;
        }

        m_IsShowing = false;
    }

    //------------------------------------------------------------
    protected void Start() {
        if (m_LegendPanel != null) {
            // The child panel forwards its touches here, so touching the opened panel acts like
            // touching the legend.
            ArmourLegendPanel armourLegendPanel = m_LegendPanel.GetComponentInChildren<ArmourLegendPanel>();
            if (armourLegendPanel != null) {
                armourLegendPanel.Initialize(this);
            }

            // The legend starts collapsed in x and y.
            m_CurrentScale.x = m_CurrentScale.y = 0f;
            m_LegendPanel.localScale = m_CurrentScale;
        }
    }

    //------------------------------------------------------------
    private void Update() {
        if (m_LegendPanel != null) {
            if (m_IsShowing && m_CurrentScale.x < 1) {
                // Grows by deltaTime times 10, capped at 1. At 60 fps each frame adds about 0.167,
                // so the panel is full size after six frames.
                m_CurrentScale.x = m_CurrentScale.y = Mathf.Min(1f, m_CurrentScale.x + Time.deltaTime * SCALE_SPEED);

                // Together with m_ScalingIcons, this makes OnLegendScaledIn run once per opening.
                if (m_CurrentScale.x >= 1 && !m_ScalingIcons) {
                    OnLegendScaledIn();
                }
            }
            else if (!m_IsShowing && m_CurrentScale.x > 0) {
                // True only on the first shrinking frame after a full opening. A close that starts
                // before full size has no pulsing icons to stop.
                if (m_ScalingIcons) {
                    OnLegendScalingDown();
                }

                m_CurrentScale.x = m_CurrentScale.y = Mathf.Max(0f, m_CurrentScale.x - Time.deltaTime * SCALE_SPEED);
            }

            // The scale is written every frame, including frames with no change.
            m_LegendPanel.localScale = m_CurrentScale;
        }
    }

    //------------------------------------------------------------
    protected override void OnDestroy() {
        // Turns off the pulses of the equipped icons before this object goes away.
        StopArmorIconPulse();

        UnregisterTouchComponent();

        base.OnDestroy();
    }

    //------------------------------------------------------------
    public void SetEnabled(bool isEnabled) {
        m_IsEnabled = isEnabled;

        // Disabling forces the legend to close, while enabling only allows touches and does not
        // open it.
        if (!m_IsEnabled) {
            m_IsShowing = false;
        }
    }

    //------------------------------------------------------------
    public void NewArmourEquiped(List<string> landanoSpritesNames) {
        // Stops the old set before replacing it, so icons that are no longer equipped stop
        // pulsing.
        StopArmorIconPulse();

        m_ArmourIconsEquiped.Clear();
        for (int i = 0; i < landanoSpritesNames.Count; ++i) {
            // Takes the first icon matching each name and ignores names with no matching icon. The
            // resulting list follows the order of the names.
            for (int j = 0; j < m_ArmourIcons.Count; ++j) {
                if (m_ArmourIcons[j].CurrentSprite == landanoSpritesNames[i]) {
                    m_ArmourIconsEquiped.Add(m_ArmourIcons[j]);
                    break;
                }
            }
        }

        // If the legend is open, the new set starts pulsing at once.
        if (m_ScalingIcons) {
            PulseArmourIcon();
        }
    }

    //------------------------------------------------------------
    // Helper methods
    //------------------------------------------------------------
    private void RegisterTouchComponent() {
        if (m_TouchableComponent == null) {
            // Registers with the configured priority, then copies the multi-touch and swallow
            // settings to the touch handler.
            m_TouchableComponent = new TouchableComponent(this, true);
            m_TouchableComponent.RegisterTouchComponent(m_TouchPriority);
            m_TouchableComponent.getTouchHandler().m_HandleMultipleTouch = m_HandleMultipleTouches;
            m_TouchableComponent.getTouchHandler().m_swallowsTouches = m_SwallowsTouches;
        }
    }

    //------------------------------------------------------------
    private void UnregisterTouchComponent() {
        if (m_TouchableComponent != null) {
            m_TouchableComponent.UnregisterTouchComponent();
            m_TouchableComponent = null;
        }
    }

    //------------------------------------------------------------
    private void OnLegendScaledIn() {
        m_ScalingIcons = true;

        if (m_OnScaleUpDone != null) {
            m_OnScaleUpDone();
        }

        PulseArmourIcon();
    }

    //------------------------------------------------------------
    private void OnLegendScalingDown() {
        m_ScalingIcons = false;

        if (m_OnScaleDownBegin != null) {
            m_OnScaleDownBegin();
        }

        StopArmorIconPulse();
    }

    //------------------------------------------------------------
    private void PulseArmourIcon() {
        Pulse pulse = null;
        for (int i = 0; i < m_ArmourIconsEquiped.Count; ++i) {
            pulse = m_ArmourIconsEquiped[i].gameObject.GetComponentInChildren<Pulse>();
            if (pulse != null) {
                pulse.IsEnabled = true;
                pulse = null;
            }
        }
    }

    //------------------------------------------------------------
    private void StopArmorIconPulse() {
        Pulse pulse = null;
        for (int i = 0; i < m_ArmourIconsEquiped.Count; ++i) {
            pulse = m_ArmourIconsEquiped[i].gameObject.GetComponentInChildren<Pulse>();
            if (pulse != null) {
                pulse.IsEnabled = false;
                pulse = null;
            }
        }
    }

    //------------------------------------------------------------
    //------------------------------------------------------------
    public bool OnTouchBegan(TouchEvent evt) {
        // Returns false while disabled and leaves the state unchanged. Otherwise it returns true.
        if (!m_IsEnabled) { return false; }

        // Hold mode overrides tap mode, and the tap sound plays only when toggling. If both flags
        // are off, the touch changes nothing but is still claimed.
        if (m_HoldToShow) {
            m_IsShowing = true;
        }
        else if (m_ShowOnTouchDown) {
            m_IsShowing = !m_IsShowing;
            AudioManager.Instance.PlaySFX(m_TapSFX);
        }

        if (m_IsShowing) {
            // Sent on every touch that leaves the legend showing, including a tap that only keeps
            // it open in hold mode.
            NotifyObservers(eStableFtuxStateId.FORCE_FINISH_ACTIVITY_FTUX);
        }

        return true;
    }

    //------------------------------------------------------------
    public void OnTouchMoved(TouchEvent evt) { }

    //------------------------------------------------------------
    public void OnTouchEnded(TouchEvent evt) {
        // Releasing closes the legend only in hold mode; tap mode ignores the release.
        if (m_HoldToShow) {
            m_IsShowing = false;
        }
    }
}
