using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Petal.
/// </summary>
public class Petal : PathItem
{
    /// <summary>
    /// The range limit to determine the random position variation for the petal.
    /// </summary>
    private static readonly Vector3 RAMDOM_POSITION_LIMIT = new Vector3(0.3f, 0.3f, 0f);

    /// <summary>
    /// Replacement petals wait 0.3 s, then fade in over 0.15 s, which lets the burst particles show
    /// first.
    /// </summary>
    private const float TRANSFORMED_PETAL_FADE_DELAY = 0.3f;
    private const float TRANSFORMED_PETAL_FADE_IN_TIME = 0.15f;

    /// <summary>
    /// The petal type.
    /// </summary>
    private SegmentLaneCell.eType m_PetalType;
    public SegmentLaneCell.eType Petal_Type
    {
        get{ return m_PetalType; }
    }

    /// <summary>
    /// The time started lerping.
    /// </summary>
    private float m_TimeStartedLerping = -1.0f;
    public float TimeStartedLerping
    {
        get{ return m_TimeStartedLerping; }
        set{ m_TimeStartedLerping = value; }
    }

    /// <summary>
    /// The time to player.
    /// </summary>
    private float m_TimeToPlayer = -1.0f;
    public float TimeToPlayer
    {
        get{ return m_TimeToPlayer; }
        set{ m_TimeToPlayer = value; }
    }

    /// <summary>
    /// Zero fade-out time, so petals vanish at once on removal.
    /// </summary>
    protected override float FadeOutTime 
    { 
        get 
        {
            return 0f;
        } 
    }

    [SerializeField]
    private ParticleSystem m_TransformationParticles;

    [Header("Petal Effects")]
    [SerializeField]
    private List<GameObject> m_PetalLeaves = new List<GameObject>();
    private List<PetalLeaf> m_PetalLeaveItems = new List<PetalLeaf>();
    private Dictionary<GameObject, Vector3> m_PetalLeavesOriginalPositions = new Dictionary<GameObject, Vector3>();

	/// <summary>
	/// Initialize the specified petalType.
	/// </summary>
	/// <param name="petalType">Petal type.</param>
    public void Initialize(SegmentLaneCell.eType petalType)
    {
        // Pooled petals are reused, so every per-spawn field and the leaf list are reset here.
        m_PetalType = petalType;
        // Removing particles from renderer list.
        RemoveParticlesFromRendererList();

        // Petal leaves.
        m_PetalLeaveItems.Clear();

        foreach (var petalLeaveContainer in m_PetalLeaves)
        {
            // Leaf Initialize runs only once per leaf, so a reused petal keeps its first random
            // rotation and cached initial position.
            foreach (PetalLeaf petal in petalLeaveContainer.GetComponentsInChildren<PetalLeaf>())
            {
                petal.Initialize();
                m_PetalLeaveItems.Add(petal);
            }
        }

        // The value -1 marks "not lerping" and "time to player not set".
        m_TimeStartedLerping = -1.0f;
        m_TimeToPlayer = -1.0f;
    }

	/// <summary>
	/// Reposition the specified worldPosition, lookAt and laneOffset.
	/// </summary>
	/// <param name="worldPosition">World position.</param>
	/// <param name="lookAt">Look at.</param>
	/// <param name="laneOffset">Lane offset.</param>
    override public void Reposition(Vector3 worldPosition, Vector3 lookAt, Vector3 laneOffset)
    {
        base.Reposition(worldPosition, lookAt, laneOffset);

        // Group petals keep their authored leaf layout; only other types get scattered leaves.
        if (m_PetalType != SegmentLaneCell.eType.PETAL_GROUP)
        {
            // Leaves must be reset before randomising, or the random offsets would pile up across
            // pool reuses.
            ResetLeavesPositions(false);
            RandomizePetalLeavesPosition();
        }
    }

	/// <summary>
	/// Reposition the specified positionOffset.
	/// </summary>
	/// <param name="positionOffset">Position offset.</param>
    public void Reposition(Vector3 positionOffset)
    {
        // Positions relative to the item's original local position, not its current one, so
        // repeated calls do not drift.
        m_Item.localPosition = m_OriginalPosition + positionOffset;
        m_Item.localRotation = m_OriginalRotation;

        if (m_LocalVariation != null)
        {
            m_LocalVariation.ApplyRandomChanges(m_Item, true);
        }
    }

	/// <summary>
	/// Plays the particle bursts.
	/// </summary>
    public void PlayParticleBurst()
    {
        // Particle effects.
        if (m_TransformationParticles != null)
        {
            // Without transformation particles there is no burst and no fade-in.
            m_TransformationParticles.Play(true);

            // Fade in.
            StartRendererFade(TRANSFORMED_PETAL_FADE_IN_TIME, TRANSFORMED_PETAL_FADE_DELAY, false);
        }
    }

	/// <summary>
	/// Petals the leaf idle update.
	/// </summary>
    public void PetalLeafsIdleUpdate()
    {
        for (int idx = 0; idx < m_PetalLeaveItems.Count; ++idx)
        {
            // Destroyed leaves are removed during iteration; the index steps back so the next item
            // is not skipped.
            if (m_PetalLeaveItems[idx] == null)
            {
                m_PetalLeaveItems.RemoveAt(idx);
                --idx;
                continue;
            }

            m_PetalLeaveItems[idx].IdleUpdate();
        }
    }

	/// <summary>
	/// Adds the petal leaves to list.
	/// </summary>
    public void AddPetalsToList()
    {
        // Contains prevents duplicates, because Initialize may already have added leaves found
        // under the configured containers.
        foreach (PetalLeaf petal in this.GetComponentsInChildren<PetalLeaf>())
        {
            petal.Initialize();

            if (!m_PetalLeaveItems.Contains(petal))
            {
                m_PetalLeaveItems.Add(petal);
            }
        }
    }

	/// <summary>
	/// Resets the leaves positions.
	/// </summary>
	/// <param name="firstTime">If set to <c>true</c> first time.</param>
    public void ResetLeavesPositions(bool firstTime = false)
    {
        foreach (GameObject petalLeafObj in m_PetalLeaves)
        {
            PetalLeaf[] petalLeaves = petalLeafObj.GetComponentsInChildren<PetalLeaf>();

            foreach (PetalLeaf petalLeaf in petalLeaves)
            {
                // Only the leaves are reset; their container objects keep any earlier random
                // offset.
                petalLeaf.transform.localPosition = petalLeaf.InitialPosition;
                petalLeaf.GetComponent<PetalLeaf>().SetTargetPosition();
            }
        }
    }

    /// <summary>
    /// Keeps the transformation particles out of the renderer list, so that renderer fades leave
    /// them alone.
    /// </summary>
    protected override void RemoveParticlesFromRendererList()
    {
        // Particle effects.
        if (m_TransformationParticles != null)
        {
            RemoveParticlesFromRendererList(m_TransformationParticles.GetComponentsInChildren<ParticleSystem>());
        }
    }

    /// <summary>
    /// Each container gets a random offset of up to ±0.3 on x and y and none on z, applied to its
    /// original local position.
    /// </summary>
    private void RandomizePetalLeavesPosition() 
    {
        foreach (GameObject petalLeafObj in m_PetalLeaves)
        {
            Vector3 originalPosition;
            if (!m_PetalLeavesOriginalPositions.TryGetValue(petalLeafObj, out originalPosition))
            {
                originalPosition = petalLeafObj.transform.localPosition;
                m_PetalLeavesOriginalPositions.Add(petalLeafObj, originalPosition);
            }

            petalLeafObj.transform.localPosition = originalPosition + new Vector3(Random.Range(-RAMDOM_POSITION_LIMIT.x, RAMDOM_POSITION_LIMIT.x),
                                                                Random.Range(-RAMDOM_POSITION_LIMIT.y, RAMDOM_POSITION_LIMIT.y),
                                                                Random.Range(-RAMDOM_POSITION_LIMIT.z, RAMDOM_POSITION_LIMIT.z));
        }
    }
}
