/*
 * Obstacle that takes on a biome skin and can hand its hit handling to an attached obstacle
 * effect. Initialize loads the skin for the current biome, falling back to the default biome,
 * before base initialization. The skin may replace the collision particles, hit sound and
 * path-item collision, and it decides whether the obstacle emits a hidden ember, which each
 * reposition fires at the skin's ember point. While an effect is attached, hits go to the effect
 * and the obstacle fades out; the effect is released when it is replaced or on despawn.
 */
using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// Lethal Obstacle
/// </summary>
public class LethalObstacle : Obstacle
{
    protected LethalObstacleSkin m_Skin = null;
    protected bool m_ShouldGenerateEmber = false;
    private ObstacleEffect m_Effect = null;

    /// <summary>
    /// An obstacle that carries an effect reports that it cannot be cloned.
    /// </summary>
    public override bool CanBeCloned
    {
        get
        {
            return m_Effect == null;
        }
    }

    public bool IsFragile
    {
        get
        {
            return m_Effect != null ? m_Effect.IsFragile : false;
        }
    }

    public bool HasEffect
    {
        get
        {
            return (m_Effect != null);
        }
    }

    /// <summary>
    /// Zero unless the skin generates embers.
    /// </summary>
    public Vector3 PetalOffset
    {
        get
        {
            if (m_ShouldGenerateEmber && m_Skin != null)
            {
                return m_Skin.PetalOffset;
            }

            return Vector3.zero;
        }
    }

    public override void Initialize()
    {
        // The skin loads first, so its collision particles, sound and collider are in place before
        // base initialization runs.
        LoadSkin(m_Item);
        base.Initialize();
    }

    public override void Reposition(Vector3 worldPosition, Vector3 lookAt, Vector3 laneOffset)
    {
        base.Reposition(worldPosition, lookAt, laneOffset);

        GenerateHiddenEmber(lookAt);
    }

    public MeshFilter[] GetMeshFilters()
    {
        if(m_Skin != null)
        {
            return m_Skin.MeshFilters;
        }

        return null;
    }

    public void OnHitByEffect(ObstacleEffect effect)
    {
        if (effect != null)
        {
            // The previous effect is released before the new one replaces it, so at most one
            // effect is attached.
            if (m_Effect != null)
            {
                m_Effect.ReleaseEffect();
            }

            m_Effect = effect;
            // Uses the transform of m_OnCollisionSystem, which the skin may have replaced.
            m_Effect.Initialize(this, m_OnCollisionSystem.transform);
        }
    }

    public override void OnHit(bool gameOver = false)
    {
        if (m_Effect != null)
        {
            m_Effect.OnHit();

            // The hit sound is skipped when the hit ends the game.
            if (!gameOver)
            {
                AudioManager.Instance.PlaySFX(m_OnHitSFX);
            }
            m_IsHit = true;

            EnableCollider(false);
            // Fades the renderers to 0 instead of running the base hit handling.
            StartRendererFade(0, true);
        }
        else
        {
            base.OnHit(gameOver);
        }
    }

    public override void OnDespawnEvent()
    {
        if (m_Effect != null)
        {
            m_Effect.ReleaseEffect();
            m_Effect = null;
        }

        base.OnDespawnEvent();
    }

    public override void Clean()
    {
        base.Clean();

        if (m_Skin != null)
        {
            Destroy(m_Skin.gameObject);
            m_Skin = null;
        }
    }

    protected virtual void LoadSkin(Transform parent)
    {
        // Loads only when no skin is held yet, so repeated Initialize calls keep the first skin.
        if (m_Skin == null)
        {
            LoadSkin(FrameUpdateVariables.CurrentBiomeId, parent);

            if (m_Skin == null)
            {
                // Falls back to the default biome when the current one gives no usable skin.
                LoadSkin(GetDefaultBiome(), parent);
            }
        }
    }

    protected virtual void GenerateHiddenEmber(Vector3 lookAt)
    {
        // Sends the skin's ember offset converted to world space through the skin's transform,
        // then the look-at point. This is the order the ember generator reads them in.
        if (m_ShouldGenerateEmber)
        {
            // 0  - world position
            // 1  - look-at position
            GameEvents.Fire(GameEvent.GenerateHiddenEmber, this, (m_Skin.transform.TransformPoint(m_Skin.EmberOffset)), lookAt);
        }
    }

    private void LoadSkin(eBiomeId biome, Transform parent)
    {
        // Reset on each attempt, so a failed load leaves ember generation off.
        m_ShouldGenerateEmber = false;

        if (HasBiomeSkin(biome))
        {
            // An existing skin anywhere under this object, inactive ones included, is reused
            // before a new one is instantiated.
            LethalObstacleSkin skinToUse = null;
            //found existing skin
            skinToUse = base.gameObject.GetComponentInChildren<LethalObstacleSkin>(true);

            if (skinToUse == null)
            {
                GameObject skinObj = InstantiateSkin(biome, parent);

                skinToUse = skinObj.GetComponent<LethalObstacleSkin>();

                // A prefab without the skin script on its root is destroyed and logged, which
                // leaves m_Skin unchanged.
                if (skinToUse == null)
                {
                    Destroy(skinObj);
                    string biomeString = ((string)biome).EnumToAssetName();
                    Debug.LogError(string.Format("The lethal obstacle skin prefab ({0}, {1}) needs to have the 'LethalObstacleSkin' script on its root", base.name, biomeString));
                }
            }

            if (skinToUse != null)
            {
                m_Skin = skinToUse;

                if (skinToUse.OnCollisionSystem != null)
                {
                    m_OnCollisionSystem = skinToUse.OnCollisionSystem;
                }

                if (skinToUse.OnHitSFX != null)
                {
                    m_OnHitSFX = skinToUse.OnHitSFX;
                }

                if (skinToUse.PathItemCollision != null)
                {
                    // The previous collision's colliders are disabled before the skin's collision
                    // takes over and is pointed at this item.
                    if (m_PathItemCollision != null)
                    {
                        m_PathItemCollision.EnableColliders(false);
                    }

                    m_PathItemCollision = skinToUse.PathItemCollision;
                    m_PathItemCollision.SetPathItem(this);
                }

                m_ShouldGenerateEmber = skinToUse.GeneratesEmber;
            }
        }
    }

    private bool HasBiomeSkin(eBiomeId biome)
    {
        return GetBiomeSkin(biome) != null;
    }
}
