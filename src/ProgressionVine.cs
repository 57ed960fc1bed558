/*
 * Draws a character's reward progress as a vine of flower quads and plays the payoff animation for
 * a newly earned reward. Initialize and Refresh read the earned count from AchievementManager, and
 * DisplayFlowers gives each quad a band of the ProgressionVineRenderer's render texture.
 * StartPayoff runs a chain: the glow trail grows, then OnGlowTrailComplete plays the blooming clip
 * and fires particles, then m_PayoffTimer waits for the clip before OnPayoffDone calls the
 * caller's callback. PlaceAllItems swaps the template flower animators for the character's flower
 * prefab and gives each vine its own depth through a static counter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TelraTia.LandanoAnimations;
using TelraTia.Extensions;
using JalriZa.Extensions;

public class ProgressionVine : Subject
{
    #region constants

    public const string EVENT_PAYOFF_STARTED = "EventPayoffStartred";

    protected const string FLOWER_PATH = "Animations/{0}BloomingFlower/Prefab/{0}BloomingFlower";
    protected const string STEM_NAME = "Tige";

    /// <summary>
    /// Default multiplier on the renderer's viewport size for each flower quad. With the 200x150
    /// viewport, a quad is scaled to 160x120.
    /// </summary>
    private const float TEXTURE_SCALE = 0.8f;

    // For solving an issue where vines on each seasonal journal screen were overlapping.
    private const float BASE_VINE_DEPTH = -10f;
    private const float VINE_DEPTH_MULTIPLIER = -2f;

    #endregion

    #region serialized members

    [SerializeField] protected ParticleSystem m_FlowerParticles = null;

    [SerializeField] protected GlowTrail m_GlowTrail = null;

    [SerializeField] protected AudioClip m_PayoffSFX = null;

    [SerializeField] protected CustomSerializableDictionary.StringVector3Dictionary m_ItemOffsets = null;

    [SerializeField, Header("Optimization")] private Transform m_DepthAnchor = null;

    [SerializeField]
    protected List<Renderer> m_Flowers = new List<Renderer>();

    [SerializeField] protected bool m_HideStem = true;

    #endregion

    #region protected members

    /// <summary>
    /// Child renderer that owns the camera and render texture. It is looked up in Initialize, so
    /// DisplayFlowers, OnDestroy and OnGlowTrailComplete depend on Initialize having run.
    /// </summary>
    protected ProgressionVineRenderer m_ProgressionRenderer;

    /// <summary>
    /// Number of flowers shown as already bloomed. During a collectible payoff for this character
    /// it is one less than the earned count.
    /// </summary>
    protected int m_NbItemsComplete;

    protected Timer m_PayoffTimer = new Timer(0);

    protected Action m_OnPayoffDone = null;

    protected eCharacterId m_Character;

    /// <summary>
    /// Zero-based index of the flower being paid off. It is set in StartPayoff and read when the
    /// trail completes.
    /// </summary>
    protected int m_ItemIndex;

    #endregion

    #region static members

    /// <summary>
    /// Shared by every vine and only ever incremented in this code, so each call to PlaceAllItems
    /// pushes its vine one step further along z.
    /// </summary>
    public static int m_VineDepthCounter = 0;

    #endregion

    #region properties

    /// <summary>
    /// Subclasses can override this to size their flower quads differently.
    /// </summary>
    protected virtual float TextureScale { get { return TEXTURE_SCALE; } }

    #endregion

    #region regular methods

    protected virtual void Update()
    {
        // Returning early freezes the payoff timer and the glow trail while the game is paused.
        if (PauseManager.Instance.IsPaused)
            return;

        m_PayoffTimer.Update();

        if (m_GlowTrail != null)
            m_GlowTrail.UpdateVine();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Clean up flowers.
        m_ProgressionRenderer.CleanupTargetRenderers(m_Flowers);
    }

    /// <summary>
    /// Initializes the vine.
    /// </summary>
    /// <param name="characterId"></param>
    public virtual void Initialize(eCharacterId characterId)
    {
        // The character is stored so OnPayoffDone can re-read the earned count later.
        m_Character = characterId;
        m_NbItemsComplete = AchievementManager.Instance.GetNbRewardsEarned(characterId);

        // When this character's collectible payoff is in progress, the newest reward is held back.
        // The vine then shows the state before the reward, and StartPayoff animates it. For
        // example, with 3 rewards earned it displays 2.
        if (PayoffController.IsInPayoff 
            && PayoffController.CurrentPayoffType == PayoffController.ePayoffType.COMPLETE_COLLECTIBLE 
            && PayoffController.PayoffAchievement != null
            && PayoffController.PayoffCharacter == characterId)
            m_NbItemsComplete--;

        m_ProgressionRenderer = GetComponentInChildren<ProgressionVineRenderer>();

        DisplayFlowers(m_NbItemsComplete);

        if (m_GlowTrail != null)
            m_GlowTrail.Initialize(m_NbItemsComplete);
    }

    public virtual void Refresh(eCharacterId characterId)
    {
        m_NbItemsComplete = AchievementManager.Instance.GetNbRewardsEarned(characterId);

        // The next trail starts only while the earned count is at most the flower count. With 5
        // flowers, 5 earned passes (5 > 4) but 6 earned does not (5 > 5). The flowers are redrawn
        // once the trail finishes.
        if (m_Flowers.Count > m_NbItemsComplete - 1) {
            m_GlowTrail.StartNextTrail(m_NbItemsComplete, () => DisplayFlowers(m_NbItemsComplete));
        }
    }

    public virtual void StartPayoff(Action onPayoffDone)
    {
        if (PayoffController.IsInPayoff && PayoffController.PayoffAchievement != null)
        {
            // The index comes from the payoff character's earned count rather than m_Character. It
            // points at the newest reward: 3 earned gives index 2.
            m_ItemIndex = AchievementManager.Instance.GetNbRewardsEarned(PayoffController.PayoffCharacter) - 1;

            // If the reward has no flower, nothing animates and the callback runs at once, so the
            // caller is never left waiting.
            if (m_ItemIndex < m_Flowers.Count)
            {
                NotifyObservers(VoiceoverEventHandler.BuildParameters(EVENT_PAYOFF_STARTED, m_Character));
                m_OnPayoffDone = onPayoffDone;

                if (m_PayoffSFX != null)
                    AudioManager.Instance.PlaySFX(m_PayoffSFX);

                // The trail grows to cover index + 1 items, and OnGlowTrailComplete continues the
                // chain when it finishes.
                m_GlowTrail.StartNextTrail(m_ItemIndex + 1, OnGlowTrailComplete);
            }
            else
            {
                if (onPayoffDone != null)
                    onPayoffDone();
            }
        }
        else
        {
            if (onPayoffDone != null)
                onPayoffDone();
        }
    }

    /// <summary>
    /// Flowers below nbItemsComplete get a bloomed band, alternating Bloomed1 and Bloomed2 by even
    /// or odd index. The flower at nbItemsComplete gets the blooming band, and all later ones get
    /// the blossom band. With 4 flowers and n = 2, the bands are Bloomed1, Bloomed2, Blooming1,
    /// Blossom. With n at or above the count, every flower shows a bloomed band.
    /// </summary>
    protected void DisplayFlowers(int nbItemsComplete)
    {
        for (int i = 0; i < m_Flowers.Count; ++i)
        {
            if (i < nbItemsComplete)
            {
                if (i % 2 == 0)
                    m_ProgressionRenderer.SetupTargetRenderer(ProgressionVineRenderer.eAnimationState.Bloomed1, m_Flowers[i], TextureScale);
                else
                    m_ProgressionRenderer.SetupTargetRenderer(ProgressionVineRenderer.eAnimationState.Bloomed2, m_Flowers[i], TextureScale);
            }
            else if (i == nbItemsComplete)
                m_ProgressionRenderer.SetupTargetRenderer(ProgressionVineRenderer.eAnimationState.Blooming1, m_Flowers[i], TextureScale);
            else
                m_ProgressionRenderer.SetupTargetRenderer(ProgressionVineRenderer.eAnimationState.Blossom, m_Flowers[i], TextureScale);
        }
    }

    protected void OnPayoffDone()
    {
        // The count is re-read so it includes the reward that was just paid off.
        m_NbItemsComplete = AchievementManager.Instance.GetNbRewardsEarned(m_Character);

        if (m_OnPayoffDone != null)
        {
            m_OnPayoffDone();
            // The callback is cleared after it runs, so a later call to OnPayoffDone does not
            // invoke it a second time.
            m_OnPayoffDone = null;
        }
    }

    void OnGlowTrailComplete()
    {
        // Even indices play Blooming1 and odd ones Blooming2. This matches the parity
        // DisplayFlowers uses for Bloomed1 and Bloomed2. The returned clip length sets how long
        // the payoff waits.
        float length = m_ProgressionRenderer.PlayBloomingAnimation((m_ItemIndex % 2 == 0) ?
            ProgressionVineRenderer.eAnimationState.Blooming1 :
            ProgressionVineRenderer.eAnimationState.Blooming2);

        if (m_FlowerParticles != null)
        {
            // The particles move under the paid-off flower's parent. Their local x and y are
            // zeroed so they sit on the flower, while their z is kept.
            m_FlowerParticles.transform.parent = m_Flowers[m_ItemIndex].transform.parent;

            Vector3 pos = m_FlowerParticles.transform.localPosition;
            pos.x = pos.y = 0;

            m_FlowerParticles.transform.localPosition = pos;
            m_FlowerParticles.transform.localEulerAngles = Vector3.zero;

            m_FlowerParticles.Play();
        }

        // A clip with no length would never be waited on, so the payoff then finishes immediately
        // instead of through the timer.
        if (length > 0)
        {
            m_PayoffTimer.m_OnDone = OnPayoffDone;
            m_PayoffTimer.Start(length);
        }
        else
        {
            OnPayoffDone();
        }
    }

    public void PlaceAllItems(eCharacterId character)
    {
        // Depth offset.
        if (m_DepthAnchor != null)
        {

            Vector3 pos = m_DepthAnchor.localPosition;
            // The counter is read and then incremented, so the first vine sits at z -10, the
            // second at -12 and the third at -14.
            pos.z = BASE_VINE_DEPTH + VINE_DEPTH_MULTIPLIER * (m_VineDepthCounter++);
            m_DepthAnchor.localPosition = pos;
        }

        // Inactive children are included. Every existing animator is destroyed right away, and its
        // parent is kept as a slot for a new flower.
        LandanoAnimator[] bottomBloomingAnimators = GetComponentsInChildren<LandanoAnimator>(true);
        List<Transform> animatorParents = new List<Transform>();
        for (int i = 0; i < bottomBloomingAnimators.Length; i++)
        {
            animatorParents.Add(bottomBloomingAnimators[i].transform.parent);
            DestroyImmediate(bottomBloomingAnimators[i].gameObject);
        }

        // Load the collectible animator.
        string path = string.Format(FLOWER_PATH, ((string)character).EnumToAssetName());
        // The character's asset name fills both placeholders in FLOWER_PATH. If no prefab is found
        // there, Lily's flower is loaded instead.
        LandanoAnimator blossomingFlower = Resources.Load<LandanoAnimator>(path);

        if (blossomingFlower == null)
        {
            Debug.LogWarning("Could not find flower animation for " + (string)character + ", using Lily's flower animation.");

            path = string.Format(FLOWER_PATH, ((string)eCharacterId.LILY).EnumToAssetName());
            blossomingFlower = Resources.Load<LandanoAnimator>(path);
        }

        if (blossomingFlower != null)
        {
            LandanoAnimator animator = null;
            for (int i = 0; i < animatorParents.Count; i++)
            {
                animator = Instantiate(blossomingFlower);
                animator.transform.parent = animatorParents[i];
                animator.transform.localPosition = Vector3.zero;
                animator.transform.localEulerAngles = Vector3.zero;
                animator.transform.localScale = Vector3.one;

                // A per-character offset from m_ItemOffsets replaces the zero position set above.
                // Characters without an entry stay at zero.
                if (m_ItemOffsets.ContainsKey(character.ToString()))
                    animator.transform.localPosition = m_ItemOffsets[character.ToString()];
                else
                    animator.transform.localPosition = Vector3.zero;

                if (m_HideStem)
                {
                    // Let's remove the stem of the flower to reduce clutter.
                    Transform stem = null;
                    // The first transform whose name contains STEM_NAME under the new flower is
                    // disabled.
                    TransformExtensions.FindTransformContainingName(STEM_NAME, animator.transform, ref stem, false, true);
                    if (stem != null)
                        stem.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            Debug.LogError("Flower animation is null!");
        }
    }

    #endregion
}
