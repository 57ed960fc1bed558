/*
 * Carousel entry for one character. It sets up the character's model behaviour, stable assets and
 * start button, and runs a voiceover timer chain whose events reach registered observers. Moving
 * forward starts a one-second name timer, which fires EVENT_CHARACTER_SELECTED. The callback
 * attached to that event starts a five-second bio timer, and that timer's event re-arms a
 * twenty-second inactivity timer. Moving backward or pressing start stops the chain. Initialize
 * must run before the button can start a game, and the timer only advances while the game is not
 * paused.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using TelraTia.Extensions;

public class CarouselScrollDataItem : ScrollDataItem, ISubject
{
    public const string EVENT_ENDLESS_MODE_UNLOCKED = "EventEndlessModeUnlocked";
    public const string EVENT_CHARACTER_SELECTED    = "EventCharacterSelected";
    public const string EVENT_CAROUSEL_INACTIVITY   = "EventCarouselInactivity";

    /// <summary>
    /// Delays, in seconds, for the name, bio and inactivity voiceover timers.
    /// </summary>
    protected const float TIMER_NAME_TIME               = 1f;
    protected const float TIMER_INACTIVITY_TIME_1       = 5f;
    protected const float TIMER_INACTIVITY_TIME_2       = 20f;
       
    protected eCharacterId m_CharacterId;
    protected CharacterData m_CharacterData;

    [Header("Anchors")]
    [SerializeField] private GameObject m_CharacterAnhcor;

    [Header("Assets")]
    [SerializeField] private StableAssetController m_AssetController;

    [Header("Buttons")]
    [SerializeField] private UIButton m_StartGameButton;
    
    [SerializeField] [HideInInspector]
    private MainMenuCharacterBehaviour m_CharacterBehaviour;

    /// <summary>
    /// Set when the name timer starts, so the name voiceover runs once until ResetNamePlayed clears
    /// the flag.
    /// </summary>
    private bool m_PickGuardianVOHasPlayed = false;

    protected List<IObserver> m_ObserverList = new List<IObserver>();
    protected Timer m_Timer = new Timer(0f);
    
    /// <summary>
    /// False while no behaviour exists or while it is not ready, which blocks game start.
    /// </summary>
    private bool CanPlay { get { return m_CharacterBehaviour != null ? m_CharacterBehaviour.IsReady : false; } }
    public eCharacterId CharacterId { get { return m_CharacterId; } }
    public MainMenuCharacterBehaviour Behaviour { get { return m_CharacterBehaviour; } }

    private bool IsInitialized { get; set; }

    private void Update()
    {
        if (PauseManager.Instance.IsPaused)
            return;

        // The timer advances only here, so pausing freezes every pending voiceover countdown.
        m_Timer.Update();        
    }
    
    public virtual void Initialize(int index)
    {
        // Repeated calls are no-ops, so the button handler is subscribed only once.
        if (!IsInitialized)
        {
            IsInitialized = true;

            // The character is derived from the item's asset id.
            m_CharacterId = (eCharacterId)m_ItemId.AssetNameToEnum();
            m_CharacterData = new CharacterData(m_CharacterId);
            
            if (m_CharacterBehaviour == null)
                Debug.LogWarning((string)m_CharacterId + "'s CharacterBehaviour is null, loading dynamically.");

            if (m_CharacterBehaviour != null)
                m_CharacterBehaviour.Initialize(m_CharacterAnhcor, m_CharacterId, m_CharacterData);

            // The asset controller gets the high-score and endless-mode callbacks; only the
            // endless-mode one notifies observers.
            if (m_AssetController != null)
                m_AssetController.Initialize(index, m_CharacterId, OnHighScoreStartUpdating, OnEndlessModeUnlocked);

            m_StartGameButton.ButtonFiredResponse += OnStartGameButtonFired;
        }
    }

    public virtual void MoveForward(bool immediate = false, bool startNameVo = true)
    {
        if (m_CharacterBehaviour != null)
            m_CharacterBehaviour.MoveForward(immediate);

        // When the stable has never been viewed, the name timer is asked to start even if
        // startNameVo is false, but it still only runs once per flag.
        if (startNameVo || !SaveManager.Instance.HasViewedStable)
            StartNameTimer();
    }
    
    public void ResetNamePlayed()
    {
        m_PickGuardianVOHasPlayed = false;
    }

    public virtual void MoveBackward(bool immediate = false)
    {
        if (m_CharacterBehaviour != null)
            m_CharacterBehaviour.MoveBackward(immediate);

        // Stopping the timer cancels whatever stage of the voiceover chain is pending.
        m_Timer.Stop();
    }
    
    public void Refresh()
    {
        m_AssetController.Refresh(m_CharacterId);
        m_CharacterBehaviour.Refresh();
    }

    public void StartPayoff()
    {
        if (PayoffController.IsInPayoff && PayoffController.PayoffCharacter == m_CharacterId)
            m_AssetController.StartPayoffSequence();
    }
    
    public void UpdateHighScore()
    {
        if (PayoffController.IsInPayoff && PayoffController.PayoffCharacter == m_CharacterId)
            m_AssetController.UpdateHighScore();
    }
    
    public void RegisterVoiceoverEventHandler(VoiceoverEventHandler voEventHandler)
    {
        RegisterObserver(voEventHandler);
    }

    public void UnregisterVoiceoverEventHandler(VoiceoverEventHandler voEventHandler)
    {
        UnregisterObserver(voEventHandler);
    }

    public void PauseTimer(bool isPaused = true)
    {
        // Resuming uses Restart rather than Start, so the current callback and duration are
        // reused.
        if (isPaused)
            m_Timer.Stop();
        else 
            m_Timer.Restart();
    }

    public void SetEnableHorseVisual(bool isVisible = true)
    {
        if (m_CharacterBehaviour != null)
        {
            m_CharacterBehaviour.gameObject.SetActive(isVisible);
        }
    }

    protected virtual void OnStartGameButtonFired()
    {
        if (CanPlay)
        {
            // Unsubscribing first means further presses do nothing while the scene change runs.
            m_StartGameButton.ButtonFiredResponse -= OnStartGameButtonFired;

            if (!MoreAppsManager.IsInstanceNull)
                MoreAppsManager.Instance.HideMoreAppsButton();

            Dictionary<string, object> sceneArgs = new Dictionary<string, object>();
            // The ride is built for this character and its data, then handed to the stable scene
            // as the "RideDefinition" argument.
            sceneArgs.Add("RideDefinition", RideDefinition.CreateRide(m_CharacterId, m_CharacterData, null, true, true, true, true));

            AudioManager.Instance.PlayCharacterSelectedJingle();

            Telemetry.Character_Selected(m_ItemId);

            // Stopped so no carousel voiceover fires during the transition.
            m_Timer.Stop();
            if (FlowManager.Instance.CurrentView is MainMenuView)
            {
                (FlowManager.Instance.CurrentView as MainMenuView).DisplayUI(false, false, true);
                (FlowManager.Instance.CurrentView as MainMenuView).GoToStableScene(sceneArgs);
            }                
        }
    }

    protected void StartNameTimer()
    {
        if (!m_PickGuardianVOHasPlayed)
        {
            // The duration is started first and the done callback is assigned right after, before
            // the next Update tick can reach it.
            m_Timer.Start(TIMER_NAME_TIME);
            m_Timer.m_OnDone = OnTimerNameDone;

            m_PickGuardianVOHasPlayed = true;
        }
    }

    protected void StartBioTimer()
    {
        var lockablePointer = (LockableCarouselScrollDataItem)this;

        // The chain continues only while the model is ready, or while this item is unlocked and
        // centered.
        if (m_CharacterBehaviour.IsReady || (lockablePointer != null && !lockablePointer.IsLocked && lockablePointer.IsCentered))
        {
            m_Timer.m_OnDone = OnTimerInactivityDone;
            m_Timer.Start(TIMER_INACTIVITY_TIME_1);
        }
    }

    protected void StartInactivityTimer()
    {
        var lockablePointer = (LockableCarouselScrollDataItem)this;

        if (m_CharacterBehaviour.IsReady || (lockablePointer != null && !lockablePointer.IsLocked && lockablePointer.IsCentered))
        {
            m_Timer.m_OnDone = OnTimerInactivityDone;
            m_Timer.Start(TIMER_INACTIVITY_TIME_2);
        }
    }

    protected void OnTimerNameDone()
    {        
        // StartBioTimer is passed as the completion callback, so the bio timer starts only when
        // the receiver invokes it.
        NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_CHARACTER_SELECTED, m_CharacterId, null, (resource) => { StartBioTimer(); }));
    }

    protected void OnTimerInactivityDone()
    {
        // The completion callback re-arms the twenty-second timer, so inactivity voiceovers repeat
        // for as long as the receiver keeps invoking the callback.
        NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_CAROUSEL_INACTIVITY, m_CharacterId, null, (resource) => { StartInactivityTimer(); }));        
    }

    private void LoadCharacter(eCharacterId character)
    {
        if (m_CharacterBehaviour != null)
            DestroyImmediate(m_CharacterBehaviour.gameObject);

        // With an item id of "Foo", the prefab loaded is Prefabs/Characters/MainMenu/FooMainMenu.
        string pathToInstantiate = String.Format("Prefabs/Characters/{0}/{1}{0}", "MainMenu", m_ItemId);
        m_CharacterBehaviour = Instantiate(Resources.Load<MainMenuCharacterBehaviour>(pathToInstantiate));
        m_CharacterBehaviour.transform.parent = transform;

        // The new model and all its children move to the "Character" layer.
        m_CharacterBehaviour.gameObject.ChangeLayersRecursively("Character");
    }

    // Callbacks

    private void OnHighScoreStartUpdating()
    {
    }

    private void OnEndlessModeUnlocked()
    {
        NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_ENDLESS_MODE_UNLOCKED, PayoffController.PayoffCharacter));
    }

    public void SetupScrollDataItem(eCharacterId character)
    {
        // Assets are set up before the model is replaced.
        m_AssetController.SetupAllAssets(character);
        LoadCharacter(character);
    }

     // Observer pattern

    public void RegisterObserver(IObserver observer)
    {
        // Duplicate registrations are ignored, so each observer is notified once per event.
        if (!m_ObserverList.Contains(observer))
            m_ObserverList.Add(observer);
    }
    
    public void UnregisterObserver(IObserver observer)
    {
        if (m_ObserverList != null && m_ObserverList.Contains(observer))
            m_ObserverList.Remove(observer);
    }

    public virtual void NotifyObservers(object args = null)
    {
        // The count is read on every step, so the loop follows any change the list undergoes
        // during notification.
        for (int i = 0; m_ObserverList != null && i < m_ObserverList.Count; ++i)
            m_ObserverList[i].OnNotify(this, args);
    }

    public void EnableFluff(bool isActive)
    {
        Behaviour.ToggleAnimations(isActive);
    }    
}
