/*
 * Holds the state of an end-of-ride payoff: the ride definition, ember counts, trophy data and a
 * white overlay renderer, all set by Initialize before the payoff runs. Skip and ResumePayoff pass
 * the request to the current state only when that state is a PayoffState. EndPayoff runs the
 * completion callback and then tears the payoff down through PayoffController. The two fade
 * methods move the overlay's fade toward 1 or 0 over the same fixed time, and DoubleEmbers grants
 * the collected embers a second time.
 */
using System;
using System.Collections.Generic;
using TelraTia.Extensions;
using JalriZa.Extensions;
using UnityEngine;

/// <summary>
/// Payoff context.
/// </summary>
public class PayoffContext : Context
{
    protected const float FADE_TO_WHITE_TIME = .75f;
    /// <summary>
    /// White with zero alpha; Initialize assigns it so the overlay starts invisible and FadeToWhite
    /// has something to fade in from.
    /// </summary>
    protected static readonly Color CLEAR_COLOR = new Color(1, 1, 1, 0);

    protected RideDefinition m_RideDefinition;

    [SerializeField]
    protected Renderer m_WhiteRenderer;

    protected int m_StartEmberAmount;
    protected int m_EmbersCollected;
    protected EmberUIController m_EmberUI;

    protected eBiomeId m_LastBiomeEncountered = eBiomeId.DESERT;

    protected List<TrophySystem.Trophy> m_NewTrophies = new List<TrophySystem.Trophy>();
    protected Dictionary<string, float> m_InitialTrophyCompletion = new Dictionary<string, float>();

    private Action m_OnPayoffComplete;

    private bool m_IsFtuxPayoff;

    private const string PAYOFF_CURRENCY_MESSAGE = "DoubleYourEmbers";

    // Getters
    public Action OnPayoffComplete { set { m_OnPayoffComplete = value; } }
    /// <summary>
    /// These getters read through m_RideDefinition, so they depend on Initialize having set it
    /// first.
    /// </summary>
    public eCharacterId CharacterId { get { return m_RideDefinition.CharacterId; } }
    public CharacterData CharacterData { get { return m_RideDefinition.CharacterData; } }
    public RideDefinition CurrentRide { get { return m_RideDefinition; } }
    public Achievement Achievement { get { return m_RideDefinition.Achievement; } }
    public bool IsEndless { get { return m_RideDefinition.IsEndless; } }
    public int PreviousHighScore { get { return m_RideDefinition.StartHighScore; } }
    public eBiomeId LastBiomeEncountered { get { return m_LastBiomeEncountered; } }
    public int StartEmberAmount { get { return m_StartEmberAmount; } }
    public bool HasSeenInsertCoins { get { return m_RideDefinition.InsertCoinsShowCount > 0; } }
    public int EmbersCollected { get { return m_EmbersCollected; } }
    public EmberUIController EmberUI { get { return m_EmberUI; } }
    public List<TrophySystem.Trophy> NewTrophies { get { return m_NewTrophies; } }
    public Dictionary<string, float> InitialTrophyCompletion { get { return m_InitialTrophyCompletion; } }

    public bool IsFtuxPayoff { get { return m_IsFtuxPayoff; } }

    // Methods
    public virtual void Initialize(RideDefinition rideDefinition, eBiomeId lastBiomeEncountered,
                                    int startEmberAmount, int embersCollected, EmberUIController emberTransform, List<TrophySystem.Trophy> newTrophies, 
                                    Dictionary<string, float> initialTrophyCompletion, bool isFtuxPayoff)
    {
        m_RideDefinition = rideDefinition;
        m_LastBiomeEncountered = lastBiomeEncountered;
        m_StartEmberAmount = startEmberAmount;
        m_EmbersCollected = embersCollected;
        m_EmberUI = emberTransform;
        // A null argument keeps the existing collection, which starts empty, so the trophy getters
        // are not handed null from here.
        if (newTrophies != null)
        {
            m_NewTrophies = newTrophies;
        }
        if (initialTrophyCompletion != null)
        {
            m_InitialTrophyCompletion = initialTrophyCompletion;
        }
        m_IsFtuxPayoff = isFtuxPayoff;
        // Resetting the overlay on each Initialize means a context reused after a fade to white
        // starts clear again.
        m_WhiteRenderer.material.color = CLEAR_COLOR;
        // Places the overlay one unit further along z than the GUI camera's position; for example,
        // a camera at z = -10 puts the overlay at z = -9.
        Vector3 whiteRendererPosition = CameraManager.Instance.GUICamera.transform.position;
        whiteRendererPosition.z++;
        m_WhiteRenderer.transform.position = whiteRendererPosition;
    }


    /// <summary>
    /// Does nothing in this class; startingPayoffStateId defaults to an empty string.
    /// </summary>
    public virtual void StartPayoff(string startingPayoffStateId = "")
    {

    }

    public virtual void ResumePayoff()
    {
        if (m_CurrentState is PayoffState)
        {
            ((PayoffState)m_CurrentState).ResumeState();
        }
    }

    public virtual void EndPayoff()
    {
        // The callback runs before DestroyPayoff, so it still sees this context's data before
        // teardown.
        if (m_OnPayoffComplete != null)
        {
            m_OnPayoffComplete();
        }
        PayoffController.DestroyPayoff();
    }

    /// <summary>
    /// Fades the white overlay in.
    /// </summary>
    /// <param name="onComplete">Called when the fade is done.</param>
    public void FadeToWhite(Action onComplete = null)
    {
        // The target value 1 is the opposite end of the fade from FadeFromWhite's 0; onComplete is
        // passed through to FadeRenderer, which receives it after the target and duration.
        this.StartStoppableCoroutine(m_WhiteRenderer.FadeRenderer(1, FADE_TO_WHITE_TIME, onComplete));
    }

    public void FadeFromWhite(Action onComplete = null)
    {
        this.StartStoppableCoroutine(m_WhiteRenderer.FadeRenderer(0, FADE_TO_WHITE_TIME, onComplete));
    }

    public void Skip()
    {
        if (m_CurrentState is PayoffState)
        {
            ((PayoffState)m_CurrentState).Skip();
        }
    }

    /// <summary>
    /// For example, with 40 embers collected, 40 more are given and the count shown becomes 80; a
    /// second call would give 80 more and show 160.
    /// </summary>
    public void DoubleEmbers()
    {
        // Give the collected embers again under the double your embers message:
        EmberManager.Instance.GiveEmbers(PAYOFF_CURRENCY_MESSAGE, m_EmbersCollected);
        // Adjust the award for the payoff screen:
        m_EmbersCollected = m_EmbersCollected * 2;
    }
}
