using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Node manages Objects moving at the same time apart
/// from each other from point A to point B
/// </summary>
public class EmberMiniGameController : MonoBehaviour {
    
    #region consts

    private readonly Vector3 m_IPhoneEmberScale = new Vector3(1.8f, 1.8f, 1f);

    private const float EMBER_FILL_TIME = 0.25f;

    private const float BOTTOM_POSITION_OFFSET = 50f;
    private const string MINIGAME_CURRENCY_MESSAGE = "Minigame";
    private const string MAX_EMBER_NUMBER_KEY = "MaxNumberOfEmbersForMiniGame";
    private const int MAX_EMBER_NUMBER_VALUE = 5;
    
    private const string MIN_EMBER_NUMBER_KEY = "MinNumberOfEmbersForMiniGame";
    private const int MIN_EMBER_NUMBER_VALUE = 3;

    #endregion

    #region Inspector

    /// <summary>
    /// Time before the game is forced to complete
    /// </summary>
    [SerializeField]
    protected float m_GameTimeLimit = 10f;

    /// <summary>
    /// Amount of time before the next ember moves from point A to B
    /// </summary>
    [SerializeField]
    protected float m_DelayBetweenEmbers = 0.3f;

    /// <summary>
    /// the original parent that the ember has when its 
    /// inactive
    /// </summary>
    [SerializeField]
    protected Transform m_StartPosEmbers;

    /// <summary>
    /// positions on stage
    /// </summary>
    [SerializeField]
    protected Transform m_RightPosBox;

    [SerializeField]
    protected Transform m_LeftPosBox;

    [SerializeField]
    protected Transform m_BottomPosBox;

    [SerializeField]
    protected Transform m_TopPosBox;

    /// <summary>
    /// Ember Model used to instantiate new ones
    /// </summary>
    [SerializeField]
    protected MiniGameEmber m_Ember;

    /// <summary>
    /// Parent to instantiate all the embers
    /// </summary>
    [SerializeField]
    protected Transform m_EmberAnchor;

    /// <summary>
    /// hint instance, set it only one ember away from the prompt
    /// so that everyone can see it
    /// </summary>
    [SerializeField]
    protected PulseTapHint m_PulseHint;

    [SerializeField]
    private List<MiniGameEmber> m_EmberPool = new List<MiniGameEmber>();

    private List<MiniGameEmber> m_EmbersInUse = new List<MiniGameEmber>();

    #endregion

    #region methods

    /// <summary>
    /// sets the timer
    /// </summary>
    private void Start() {
        // Set in Start, so the limit comes from the inspector value.
        m_Timer.StartTime = m_GameTimeLimit;
        // The game timer honours the pause manager.
        m_Timer.IsHandlingPauseManager = true;
        m_Timer.m_OnDone += OnTimerEnd;
    }

    private void OnDestroy() {
        m_Timer.m_OnDone -= OnTimerEnd;
    }

    private void Update() {
        m_Timer.Update();
    }
    #endregion

    /// <summary>
    /// Used to capture the UI and set the correct parents
    /// </summary>
    /// <param name="emberUiController">Ember user interface controller.</param>
    public void Initialize(EmberUIController emberUiController) {

        Vector3 particleAnchorPos = Vector3.zero;

        m_EmberController = emberUiController;

        // The collect particles are parented to the UI counter so they play where embers fly to.
        m_ParticleCollect.transform.SetParent(m_EmberController.EmberTransForm);
        m_ParticleCollectBubble.transform.SetParent(m_EmberController.EmberTransForm);

        // Capture the position of the particle so that it gets parented correctly
        particleAnchorPos.z = m_ParticleCollect.transform.position.z;
        m_ParticleCollect.transform.localPosition = particleAnchorPos;
        m_ParticleCollectBubble.transform.localPosition = particleAnchorPos;
        m_ParticleCollectBubble.transform.localScale = Vector3.one;
    }

    public bool isPlayingGame() {
        if(m_EmbersInUse.Count > 0) {
            return true;
        }
        return false;
    }


    #region collection animation

    [Header("Collection Animation")]
    [SerializeField]
    private ParticleSystem m_ParticleCollect;

    [SerializeField]
    private ParticleSystem m_ParticleCollectBubble;

    #endregion


    #region Tap SFx

    [Header("Tap SFx")]
    [SerializeField]
    private AudioClip[] m_CollectSFX;

    #endregion


    /// <summary>
    /// Starts the games, get the correct number of embers from
    /// a config file, add new object instances to the pool
    /// activate all the embers in the the pool
    /// and wait for an on complete animation so it can recycle those objects
    /// </summary>
    public void StartMiniGame() {
        // Change embers with scaling an position for mobile devices
        ScaleEmbers();

        // Get the total of embers for the Mini Game
        int embersTotalInGame = UnityEngine.Random.Range(
            ConfigurationManager.Instance.GetIntValue(MIN_EMBER_NUMBER_KEY, MIN_EMBER_NUMBER_VALUE),
            ConfigurationManager.Instance.GetIntValue(MAX_EMBER_NUMBER_KEY, MAX_EMBER_NUMBER_VALUE)
        );

        // Get the area for this
        float widthArea =( m_RightPosBox.position.x -  m_LeftPosBox.position.x ) / embersTotalInGame ;

        // Instantiate the images for the pool
        if(m_EmberPool.Count < embersTotalInGame) {
            // The pool only grows, never shrinks, so it keeps the largest count used so far.
            int instancesMissing = embersTotalInGame - m_EmberPool.Count;
            for(int i = 0; i < instancesMissing; i++) {
                MiniGameEmber instance = Instantiate(m_Ember, m_StartPosEmbers);
                m_EmberPool.Add(instance);
            }
        }

        // Reorder the list at random places across the stage
        for(int i = 0; i < embersTotalInGame; i++) {
            // Get the ember object
            MiniGameEmber emberInstance = m_EmberPool[0];

            if(emberInstance != null) {
                // Restore obj to original Position
                emberInstance.transform.SetParent(m_StartPosEmbers);
                emberInstance.transform.localPosition = new Vector3(0, 0, emberInstance.transform.localPosition.z);

                // Set Random Positions for the embers
                float x = UnityEngine.Random.Range(
                    m_RightPosBox.position.x - ( widthArea * ( 1 + i ) ),
                    m_RightPosBox.position.x - ( widthArea * i )
                    );
                    
                float y = UnityEngine.Random.Range(
                        m_BottomPosBox.position.y,
                        m_TopPosBox.position.y
                    );

                // Create a new pos for the anchor
                Vector3 pos = new Vector3(
                    x,
                    y,
                    emberInstance.gameObject.transform.position.z
                );

                // Make the first one the target to set the hint
                if(!SaveManager.Instance.EmberGameFtuxComplete && i == 0) {
                    emberInstance.PulseHint = m_PulseHint;
                }

                // Initialize embers with the new data
                emberInstance.Initialize( pos, m_EmberController.EmberTransForm.position,OnEmberCollectIntoUI, PlayTapSFX );

                // Move to the embers in use and remove it from the pool
                m_EmbersInUse.Add(emberInstance);
                m_EmberPool.RemoveAt(0);
            }
        }

        // Call the move instances method to move all the ember lined up at a certain point with a delay
        MoveEmber();
    }

    /// <summary>
    /// Collects every remaining ember to end the game
    /// and calls the callback once they are all removed
    /// </summary>
    /// <param name="onComplete">Called when the game is cleaned.</param>
    public void CleanGame(Action onComplete = null) {

        // Instantly complete if nothing is in progress
        if ( m_EmbersInUse.Count == 0 && onComplete != null ) {
            onComplete();

            return;
        }

        // Stored for when they are all removed
        m_OnComplete = onComplete;
        
        // Collect every ember that hasn't been tapped yet
        for(int i = 0; i < m_EmbersInUse.Count; i++) {
            // Tapped embers are already on their way to the UI and report through
            // OnEmberCollectIntoUI.
            if(!m_EmbersInUse[i].Tapped) {
                m_EmbersInUse[i].Collect();
            }
        }
    }

    #region Movement

    /// <summary>
    /// Move the first selected id
    /// Move all the embers in the list offseting the animation by a bit
    /// Determined by the delay between embers config setting
    /// 
    /// Also have the timer start all the way to the end
    /// </summary>
    private void MoveEmber() {
        float offset = 0;

        for(int i = 0; i < m_EmbersInUse.Count; i++) {
            m_EmbersInUse[i].Move(offset);
            // Example: with a delay of 0.3, embers start moving at 0, 0.3, 0.6 seconds.
            offset += m_DelayBetweenEmbers;
        }

        // Start the timer for the game
        m_Timer.Start();
    }

    /// <summary>
    /// Handles removing the object from the list and adding it to an available pool
    /// </summary>
    /// <param name="ember">Ember.</param>
    private void OnEmberCollectIntoUI(MiniGameEmber ember) {

        PlayCollectParticle();

        RemoveEmbers(ember);

        // If no embers are left and we have a callback, call it
        if(m_EmbersInUse.Count == 0) {
            // The timer stops once every ember is collected, so OnTimerEnd does not clean an
            // already finished game.
            m_Timer.Stop();

            if(m_OnComplete != null) {
                // Cleared after calling so it runs only once.
                m_OnComplete.Invoke();
                m_OnComplete = null;
            }
        
        }
    }




    #endregion

    #region Timer

    private Timer m_Timer = new Timer(0);

    #endregion

    #region Ember Collection

    private Action m_OnComplete = null;

    #endregion

    #region Handle various timer event
    
    /// <summary>
    /// On the timer ends, forced complete the mini game to prevent lockout
    /// </summary>
    private void OnTimerEnd() {
        // Collects every untapped ember so the game cannot hang when the player stops tapping.
        CleanGame(m_OnComplete);
    }

    private EmberUIController m_EmberController;

    #endregion


    /// <summary>
    /// Update game details such as embers for persistence
    /// and update the ember tracker
    /// </summary>
    /// <param name="ember"></param>
    private void RemoveEmbers(MiniGameEmber ember, bool remove = true) {
        // Save embers for persistance
        EmberManager.Instance.GiveEmbers(MINIGAME_CURRENCY_MESSAGE, ember.EmberAmount);

        // update the ember tracker
        if(m_EmberController != null) {
            m_EmberController.UpdateEmberCounter(EMBER_FILL_TIME);
        }

        // Move
        if(remove) {
            Remove(ember);
        }
    }

    /// <summary>
    /// Moves the ember from embers in use to pool
    /// </summary>
    /// <param name="ember">The ember to handle removing</param>
    private void Remove(MiniGameEmber ember) {

        if(ember.PulseHint != null) {
            ember.PulseHint = null;
            // The shared hint is taken back from the ember before it returns to the pool.
            m_PulseHint.transform.SetParent(this.transform);
            m_PulseHint.transform.localPosition = Vector3.zero;
        }

        m_EmbersInUse.Remove(ember);
        m_EmberPool.Add(ember);

        // Pooled embers are parented back under the template's parent.
        ember.gameObject.transform.SetParent(m_Ember.transform.parent);
        ember.gameObject.transform.localPosition = Vector3.zero;
    }

    private bool m_BottomOffsetApplied = false;

    /// <summary>
    /// Check the size of the iPhone , assume iPad if not available
    /// </summary>
    private void ScaleEmbers() {
        float iPhoneValue = HardwareManager.Instance.GetDeviceScreenSize();
        // Screens under this size get the larger ember scale and a raised bottom edge.
        if(iPhoneValue < GameConstants.IPHONE_SCREEN_SIZE) {
            m_EmberAnchor.localScale = m_IPhoneEmberScale;
            // The bottom box is moved itself, so it is raised only once on such a device.
            if(!m_BottomOffsetApplied) {
                m_BottomPosBox.position = new Vector3(m_BottomPosBox.position.x, (m_BottomPosBox.position.y + BOTTOM_POSITION_OFFSET), m_BottomPosBox.position.z); 
                m_BottomOffsetApplied = true;
            }
        }
    }

    #region SFX/ VFX

    private void PlayCollectParticle() {
        // clear any current collect particles:
        m_ParticleCollect.Stop();
        m_ParticleCollectBubble.Stop();

        // play it:
        m_ParticleCollect.Play();
        m_ParticleCollectBubble.Play();
    }

    private void PlayTapSFX() {
        AudioManager.Instance.PlayRandomSFX(m_CollectSFX);
    }

    #endregion
}
