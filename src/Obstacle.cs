/*
 * Base behaviour for path obstacles: it loads its ObstacleData by the object's name, plays hit
 * feedback and picks a skin prefab per biome. Skins are instantiated under the item or a given
 * parent with a zeroed local transform and the clone suffix stripped, so their names can be
 * compared with asset names. Destruction runs either immediately through the hit methods or after
 * a delay by a coroutine that disables the collider first. On despawn, an obstacle that was jumped
 * but not hit fires OnObstacleJumped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class Obstacle : PathItem
{
    private const float GIZMO_HEIGHT = 1f;

    /// <summary>
    /// Per action, a strong colour and a paler tint of it, e.g. red and light red for AVOID.
    /// </summary>
    private static readonly Dictionary<ObstacleData.eAction, Color[]> ACTION_COLORS = new Dictionary<ObstacleData.eAction, Color[]>()
    {
        { ObstacleData.eAction.AVOID, new Color[] { Color.red, new Color(1f, 0.6f, 0.6f) } },
        { ObstacleData.eAction.DUCK, new Color[] { Color.blue, new Color(0.6f, 0.6f, 1f) } },
        { ObstacleData.eAction.FREE, new Color[] { Color.green, new Color(0.6f, 1f, 0.6f) } },
        { ObstacleData.eAction.JUMP, new Color[] { Color.yellow, new Color(1f, 1f, 0.6f) } },
    };

    #region Inspector Variables

    [Header("Biome Skins")]
    [SerializeField]
    protected GameObject m_DesertSkin;
    [SerializeField]
    protected GameObject m_EverbloomWoodsSkin;
    [SerializeField]
    protected GameObject m_FlowerFieldsSkin;
    [SerializeField]
    protected GameObject m_JungleSkin;
    [SerializeField]
    protected GameObject m_TundraForestSkin;

    [Header("Collision Feedback")]
    [SerializeField]
    protected ParticleSystem m_OnCollisionSystem;
    [SerializeField]
    protected AudioClip m_OnHitSFX;

    #endregion

    private ObstacleData m_Data;

    public ObstacleData Data
    {
        get
        {
            return m_Data;
        }
    }

    public override void Initialize()
    {
        base.Initialize();

        InitializeData();
    }

    public override void OnHit(bool gameOver = false)
    {
        // base.OnHit always receives false; here gameOver only silences the hit sound.
        base.OnHit(false);

        if (m_OnCollisionSystem != null)
        {
            m_OnCollisionSystem.Play(true);
        }

        if (!gameOver)
        {
            AudioManager.Instance.PlaySFX(m_OnHitSFX);
        }
    }

    public virtual void DestroyObstacle(bool immediate = false)
    {
        if (immediate)
        {
            // Immediate destruction runs only PathItem.OnHit, skipping this class's particles and
            // sound.
            base.OnHit();
        }
        else
        {
            // Otherwise the virtual OnHit runs, so a subclass such as NonLethalObstacle supplies
            // its own feedback.
            OnHit();
        }
    }

    public void DestroyObstacle(float delay)
    {
        // The collider is disabled at once so no collision registers during the delay; the
        // coroutine later calls DestroyObstacle() with immediate false.
        EnableCollider(false);

        this.StartStoppableCoroutine(DestroyAfterDelay(delay), true);
    }

    public override void OnDespawnEvent()
    {
        // Only obstacles jumped and not hit count as cleared.
        if (m_IsJumped && !m_IsHit)
        {
            GameEvents.Fire(GameEvent.OnObstacleJumped, this, Data.ObstacleId, FrameUpdateVariables.CurrentBiomeId, m_CharacterId);
        }

        base.OnDespawnEvent();
    }

    public override void Clean()
    {
        base.Clean();
        m_DesertSkin = null;
        m_EverbloomWoodsSkin = null;
        m_FlowerFieldsSkin = null;
        m_JungleSkin = null;
        m_TundraForestSkin = null;
    }

    #region Protected Functions

    protected override void RemoveParticlesFromRendererList()
    {
        if (m_OnCollisionSystem != null)
        {
            RemoveParticlesFromRendererList(m_OnCollisionSystem.GetComponentsInChildren<ParticleSystem>());
        }
    }

    protected GameObject InstantiateSkin(eBiomeId biome, Transform parent = null)
    {
        GameObject newBiomeSkin = Instantiate(GetBiomeSkin(biome));
        // Instantiate appends "(Clone)" to the name; removing it lets NonLethalObstacle compare
        // the skin's name with the biome's asset name.
        newBiomeSkin.name = newBiomeSkin.name.Replace("(Clone)", string.Empty);

        if (parent == null)
        {
            newBiomeSkin.transform.parent = m_Item.transform;
        }
        else
        {
            newBiomeSkin.transform.parent = parent;
        }

        newBiomeSkin.transform.localPosition = Vector3.zero;
        newBiomeSkin.transform.localScale = Vector3.one;
        newBiomeSkin.transform.localEulerAngles = Vector3.zero;

        return newBiomeSkin;
    }

    protected GameObject GetBiomeSkin(eBiomeId biome)
    {
        // Returns null when biome is null, matches none of the five biomes, or its skin field is
        // unset.
        GameObject skin = null;

        if (biome != null)
        {
            if (biome == eBiomeId.DESERT)
            {
                skin = m_DesertSkin;
            }
            else if (biome == eBiomeId.FLOWER_FIELDS)
            {
                skin = m_FlowerFieldsSkin;
            }
            else if (biome == eBiomeId.JUNGLE)
            {
                skin = m_JungleSkin;
            }
            else if (biome == eBiomeId.TUNDRA_FOREST)
            {
                skin = m_TundraForestSkin;
            }
            else if (biome == eBiomeId.EVERBLOOM_WOODS)
            {
                skin = m_EverbloomWoodsSkin;
            }
        }

        return skin;
    }

    protected eBiomeId GetDefaultBiome()
    {
        // Picks the first biome with an assigned skin in the fixed order desert, flower fields,
        // jungle, tundra forest, everbloom woods; null when none is set.
        eBiomeId biome = null;

        if (m_DesertSkin != null)
        {
            biome = eBiomeId.DESERT;
        }
        else if (m_FlowerFieldsSkin != null)
        {
            biome = eBiomeId.FLOWER_FIELDS;
        }
        else if (m_JungleSkin != null)
        {
            biome = eBiomeId.JUNGLE;
        }
        else if (m_TundraForestSkin != null)
        {
            biome = eBiomeId.TUNDRA_FOREST;
        }
        else if (m_EverbloomWoodsSkin != null)
        {
            biome = eBiomeId.EVERBLOOM_WOODS;
        }

        return biome;
    }

    #endregion

    #region Private Functions

    private IEnumerator DestroyAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        DestroyObstacle();
    }

    /// <summary>
    /// Data loads once unless forceReload is set; the object name goes through AssetNameToEnum and
    /// is looked up in the ObstacleManager instance, or, if none exists, in a list loaded
    /// immediately, leaving m_Data null when the key is absent.
    /// </summary>
    public void InitializeData(bool forceReload = false)
    {
        if (m_Data == null || forceReload)
        {
            string assetName = EnumExtensions.AssetNameToEnum(gameObject.name);

            if (!ObstacleManager.IsInstanceNull)
            {
                m_Data = ObstacleManager.Instance.GetObstacle(assetName);
            }
            else
            {
                var list = ObstacleManager.LoadImmediate(assetName);

                if (list.ContainsKey(assetName))
                {
                    m_Data = list[assetName];
                }
            }

        }
    }
    #endregion
}
