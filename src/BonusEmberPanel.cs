using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Backs the animating bonus ember panel that is used as part of the ride end. This panel
/// animates to the middle of the screen, displaying the reward, then burns out while the
/// reward is handed to the player. Finally the panel returns to its start position.
/// </summary>
public class BonusEmberPanel : MonoBehaviour
{
    /// <summary>Callback for the completed bonus panel sequence.</summary>
    private Action<int> m_OnEmbersRewarded = null;
    private Action m_OnComplete = null;

    #region Inspector Variables
    #region Positions
    /// <summary>Panel's start position, before animating.</summary>
    [Header("Positions")]
    [SerializeField]
    private Vector3 m_StartPosition = Vector3.zero;

    /// <summary>Moved in position when the panel is in the center.</summary>
    [SerializeField]
    private Vector3 m_DisplayedPosition = Vector3.zero;

    /// <summary>Moved out of the screen at the end of the sequence.</summary>
    [SerializeField]
    private Vector3 m_EndPosition = Vector3.zero;
    #endregion // Positions

    #region Timing
    /// <summary>Moving into the displayed position.</summary>
    [Header("Timing")]
    [SerializeField]
    private float m_MoveToDisplayedTime = 0f;

    /// <summary>Waiting in the displayed position (current reward displayed).</summary>
    [SerializeField]
    private float m_CenterWaitTime = 0f;

    /// <summary>Delay before the panel starts depleting.</summary>
    [SerializeField]
    private float m_DepleteDelay = 0f;
    #endregion // Timing

    #region Ease Types
    /// <summary>Ease type used when moving into the displayed position.</summary>
    [Header("EaseTypes")]
    [SerializeField]
    private iTween.EaseType m_MoveToDisplayedEaseType;

    /// <summary>Ease type used when moving out of the screen.</summary>
    [SerializeField]
    private iTween.EaseType m_MoveToEndEaseType;
    #endregion // Ease Types

    #region Panel Layouts
    /// <summary>Inspector class that reference objects for the no-title layout, with the info image.</summary>
    [Header("Panel Layouts")]
    [SerializeField]
    private EmberBonusLayout m_NoTitleLayout = default(EmberBonusLayout);

    /// <summary>Inspector class that reference objects for layout with a title, but no info image.</summary>
    [SerializeField]
    private EmberBonusLayout m_TitleLayout = default(EmberBonusLayout);
    #endregion // Panel Layouts

    #region Render Banner
    [Header("Render Banner")]
    [SerializeField]
    RenderTextureBanner m_RenderBanner = null;
    #endregion

    #region SFX
    [Header("SFXr")]
    [SerializeField]
    private AudioClip m_PanelUpSFX = null;

    [SerializeField]
    private AudioClip m_PanelBurnSFX = null;
    #endregion
    #endregion // Inspector Variables

    #region Member Variables
    /// <summary>Stoppable coroutine for fading the panel out at the end of the sequence.</summary>
    private TelraTia.Extensions.StoppableCoroutine m_FadeCoroutine = null;

    /// <summary>Current layout for the bonus panel (no title or title layout).</summary>
    private EmberBonusLayout m_CurrentBonusLayout;

    private float m_BurnSFXDelay = 0.4f;
    #endregion // Member Variables

    #region Timers
    private Timer m_Timer = new Timer(0);
    #endregion // Timers

    #region Initialization & Cleanup
    /// <summary>
    /// MonoBehaviour's awake function. Used to ensure the panel is in the right spot before starting
    /// the main sequence.
    /// </summary>
    private void Awake()
    {
        transform.position = m_StartPosition;
    }

    private void Update()
    {
        // While paused the timer is not advanced, so the center wait and deplete delay are held in
        // place.
        if(PauseManager.Instance.IsPaused)
        {
            return;
        }
        m_Timer.Update();
    }

    /// <summary>
    /// Clean up for when this object is destroyed. Removes any callbacks and stoppable coroutines
    /// that are currently running.
    /// </summary>
    private void OnDestroy()
    {
        // Stops any running move tween so it does not call back into a destroyed object.
        iTween.Stop(gameObject, true);
        if (m_FadeCoroutine != null)
        {
            m_FadeCoroutine.Stop();
        }
    }

    /// <summary>
    /// Gets relevant data to pass along to initialize.
    /// </summary>
    /// <param name="emberAmount">Amount of embers in this bonus panel.</param>
    /// <param name="onEmbersRewarded">Callback for when the bonus embers have been rewarded.</param>
    /// <param name="onComplete">Callback for when the sequence completes.</param>
    /// <param name="localizedTitleKey">
    /// Localization key of this ember panel's title. Will show no-title layout if empty or null.
    /// </param>
    public void Initialize(int emberAmount, Action<int> onEmbersRewarded, Action onComplete,
        string localizedTitleKey = "")
    {
        // A zero or negative reward skips the whole sequence; onComplete is called at once so the
        // caller's flow continues.
        if (emberAmount <= 0)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        // Resets the position so a reused panel starts from the same spot on every run.
        transform.position = m_StartPosition;
        m_OnEmbersRewarded = onEmbersRewarded;
        m_OnComplete = onComplete;

        if (string.IsNullOrEmpty(localizedTitleKey))
        {
            m_CurrentBonusLayout = m_NoTitleLayout;
            // Only the chosen layout stays active; the other is hidden so both are never drawn at
            // once.
            m_TitleLayout.ParentObject.SetActive(false);
        }
        else
        {
            m_CurrentBonusLayout = m_TitleLayout;
            m_NoTitleLayout.ParentObject.SetActive(false);
        }
        // Renderers are turned back on here because the burn-out step disables them after taking
        // the snapshot.
        Renderer[] allRenderers = m_CurrentBonusLayout.ParentObject.GetComponentsInChildren<Renderer>();
        for (int rendererIndex = 0; rendererIndex < allRenderers.Length; ++rendererIndex)
		{
			allRenderers[rendererIndex].enabled = true;
		}
        m_CurrentBonusLayout.Initialize(emberAmount, localizedTitleKey);
    }
    #endregion // Initialization/Cleanup

    #region Opening Sequence
    /// <summary>
    /// Calls a sequence to move the ember panel to the center of the screen,
    /// the display and rewarding the numbers in the text fields, then
    /// finally burning the panel out and returning it to its start position.
    /// </summary>
    public void MoveToCenter()
    {
        Hashtable moveHashtable = new Hashtable();
        moveHashtable.Add("position", m_DisplayedPosition);
        moveHashtable.Add("time", m_MoveToDisplayedTime);
        moveHashtable.Add("easetype", m_MoveToDisplayedEaseType);
        // iTween calls OnReachedDisplayedPosition by name on this object, so renaming that method
        // breaks the sequence.
        moveHashtable.Add("oncomplete", "OnReachedDisplayedPosition");
        moveHashtable.Add("oncompletetarget", gameObject);
        iTween.MoveTo(gameObject, moveHashtable);
        AudioManager.Instance.PlaySFX(m_PanelUpSFX);
    }

    /// <summary>
    /// Callback for when the ember panel has finished moving to the center of the screen.
    /// </summary>
    private void OnReachedDisplayedPosition()
    {
        // Start timer
        m_Timer.m_OnDone = OnDisplayComplete;
        m_Timer.Start(m_CenterWaitTime);
    }

    /// <summary>
    /// Callback for when the display has completed in the middle of the screen.
    /// </summary>
    private void OnDisplayComplete()
    {
        // The burn effect draws a snapshot of the current layout, so the layout's own renderers
        // are hidden from here on.
        m_RenderBanner.Initialize(m_CurrentBonusLayout.ParentObject);
        m_RenderBanner.BurnOut(OnBurnComplete);
        AudioManager.Instance.PlaySFX(m_PanelBurnSFX, m_BurnSFXDelay);

		// start deplete
		m_Timer.m_OnDone = StartDepleting;
		m_Timer.Start(m_DepleteDelay);
    }

	private void StartDepleting()
	{
		if (m_OnEmbersRewarded != null)
        {
            // The amount passed is the count the layout was initialized with, not a value read
            // back from the text.
            m_OnEmbersRewarded(m_CurrentBonusLayout.StartEmberCount);
        }
	}

    private void OnBurnComplete()
    {
        // Returns the panel to the start so a later Initialize and MoveToCenter begin from a known
        // place.
        transform.position = m_StartPosition;
        if (m_OnComplete != null)
        {
            m_OnComplete();
        }
    }
    #endregion // Opening Sequence

    #region Helper Classes
    /// <summary>
    /// Class for storing relavent data for each layout of an ember bonus view.
    /// </summary>
    [System.Serializable]
    public class EmberBonusLayout
    {
        /// <summary>Parent object that holds this bonus layout. Disables inactive objects and activates this one.</summary>
        [SerializeField]
        public GameObject ParentObject = null;

        /// <summary>Text mesh that displays the number of embers being awarded.</summary>
        [SerializeField]
        private TextMesh m_NumberTextMesh = null;

        /// <summary>Text mesh that displays the title of the bonus (only available with certain layouts).</summary>
        [SerializeField]
        private LocalizedText m_TitleText = null;

        /// <summary>Start ember count, initialized on layout initialize.</summary>
        private int m_StartEmberCount = 0;

        /// <summary>
        /// Start ember count, used to send back to client to keep track of how many
        /// embers have been rewarded.
        /// </summary>
        public int StartEmberCount
        {
            get
            {
                return m_StartEmberCount;
            }
        }

        /// <summary>
        /// Starts up the layout with the bonus embers.
        /// </summary>
        /// <param name="emberCount">Integer of embers to initialize with.</param>
        /// <param name="titleKey">Localization key for this bonus' title key.</param>
        public void Initialize(int emberCount, string titleKey = "")
        {
            ParentObject.SetActive(true);
            m_NumberTextMesh.text = emberCount.ToString();
            m_StartEmberCount = emberCount;

            if (m_TitleText != null && !string.IsNullOrEmpty(titleKey))
            {
                m_TitleText.m_LocalizedKey = titleKey;
                m_TitleText.ForceRefresh();
            }
        }
    }
    #endregion // Helper Classes
}
