/*
 * Snapshots a hierarchy of renderers into one render texture, shows that texture on a single quad,
 * and then burns the quad away while a particle system sweeps across it. Initialize must run
 * before BurnOut. It sizes the texture, points the dedicated camera at the object's bounds,
 * renders once, hides the source renderers and sets the shader's ratio to its start value. BurnOut
 * starts two timers that Update ticks. The burn timer lowers the ratio to zero and then invokes
 * the caller's callback. The particle timer first waits, then runs a second phase that moves the
 * emitter from right to left.
 */
using System;
using TelraTia.Extensions;
using UnityEngine;

/// <summary>
/// Handles renderer a bunch of renders into one texture, to be displayed
/// for the burnout effect
/// </summary>
public class RenderTextureBanner : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Moves the camera back along z from the bounds center, so the snapshot is taken from in front
    /// of the object.
    /// </summary>
    private static readonly Vector3 CAMERA_OFFSET = new Vector3(0, 0, -100);

    private const string RENDER_LAYER = "Render";

    private const float BURN_TIME = 2.5f;

    private const float PARTICLE_TIME = 2f;

    private const string RATIO_PROPERTY = "_Ratio";

    private const float START_RATIO = .55f;

    private const float PARTICLE_DELAY = 0.75f;

    #endregion

    /// <summary>
    /// Caller's callback, invoked once the burn timer finishes.
    /// </summary>
    private Action m_OnComplete = null;

    #region InspectorVariables

    [Header("Assignment")]
    [SerializeField]
    private Camera m_RenderCamera = null;

    [SerializeField]
    private Renderer m_Renderer = null;

    [SerializeField]
    private Shader m_SnapshotShader = null;

    [Header("Renderers")]
    [SerializeField]
    private System.Collections.Generic.List<string> m_IgnoredRenderers = null;

    [Header("Particles")]
    [SerializeField]
    private ParticleSystem m_Particles = null;
    [SerializeField]
    private SteeredParticles m_ParticleSteering = null;
    [SerializeField]
    private EmberUIController m_EmberUI = null;
    
    
    #endregion



    #region MemberVariables

    private RenderTexture m_RenderTexture = null;

    private Transform m_ParticleTarget = null;

    #endregion

    #region Pause
    [Header("Pause")]
    [SerializeField]
    private bool m_IsPausable = true;
    #endregion

    #region timers
    private Timer m_BurnTimer = new Timer(0);
    private Timer m_ParticleTimer = new Timer(0);
    #endregion

    /// <summary>
    /// Scratch vector reused by UpdateParticle each frame.
    /// </summary>
    private Vector3 m_TempV3 = Vector3.zero;

	/// <summary>
	/// Its transform is the fallback particle target when Initialize gets none.
	/// </summary>
	public EmberUIController EmberUI
	{
		get { return m_EmberUI; }
		set { m_EmberUI = value; }
	}

    #region InitializationMethods

    private void Awake()
    {
        if (m_Renderer != null)
        {
            // Clones the shared material so the texture and ratio set later stay on this banner
            // and leave other renderers using the asset unchanged.
            m_Renderer.sharedMaterial = new Material(m_Renderer.sharedMaterial);
        }
    }

    private void Update()
    {
        if(PauseManager.Instance.IsPaused && m_IsPausable)
        {
            return;
        }
        m_BurnTimer.Update();
        m_ParticleTimer.Update();
    }

    /// <summary>
    /// Initializes required components of the texture banner for rendering.
    /// </summary>
    /// <param name="objectToRender">Object to render.</param>
    public void Initialize(GameObject objectToRender, Transform particleTarget = null)
    {
        if (objectToRender != null)
        {
            Renderer[] rendererArray = objectToRender.GetComponentsInChildren<Renderer>();
            if (rendererArray.Length > 0)
            {
                // Uses the given target if there is one, otherwise the ember UI's transform.
                m_ParticleTarget = particleTarget ? particleTarget :m_EmberUI.EmberTransForm;

                // The bounds start from the first renderer's bounds, even if that renderer's name
                // is in the ignored list.
                Bounds objectBounds = rendererArray[0].bounds;
                TextMesh textMesh = null;
                for (int rendererIndex = 0; rendererIndex < rendererArray.Length; ++rendererIndex)
                {
                    if (!m_IgnoredRenderers.Contains(rendererArray[rendererIndex].name))
                    {
                        objectBounds.Encapsulate(rendererArray[rendererIndex].bounds);

                        textMesh = rendererArray[rendererIndex].GetComponent<TextMesh>();
                        if (textMesh == null)
                        {
                            // Only non-text renderers get the snapshot shader, so text meshes keep
                            // their own font shader.
                            rendererArray[rendererIndex].material.shader = m_SnapshotShader;
                        }
                    }
                }

                int originalLayer = objectToRender.layer;

                // The object is moved to the Render layer only for the single Render call.
                // Afterwards every child is set to the root's original layer.
                objectToRender.ChangeLayersRecursively(RENDER_LAYER);

                // Sizes come from the bounds in world units, truncated and rounded to a power of
                // two. For example, a width of 5.7 becomes 5 and then 4.
                int textureWidth = Mathf.ClosestPowerOfTwo((int)objectBounds.size.x);
                int textureHeight = Mathf.ClosestPowerOfTwo((int)objectBounds.size.y);

                // A new texture is only created when none exists or the size changed, so repeated
                // banners of the same size reuse it.
                if (m_RenderTexture == null || (m_RenderTexture.width != textureWidth ||
                    m_RenderTexture.height != textureHeight))
                {
                    m_RenderTexture = new RenderTexture(textureWidth, textureHeight, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
                }
                m_Renderer.sharedMaterial.mainTexture = m_RenderTexture;

                m_RenderCamera.transform.position = objectBounds.center + CAMERA_OFFSET;
                // Half the height as orthographic size and width over height as aspect make the
                // camera frame exactly the bounds.
                m_RenderCamera.orthographicSize = objectBounds.size.y / 2;
                m_RenderCamera.aspect = objectBounds.size.x / objectBounds.size.y;
                m_RenderCamera.targetTexture = m_RenderTexture;
                m_RenderCamera.Render();

                // The quad is scaled to the bounds and centered on them, so it covers the area the
                // hidden originals occupied.
                m_Renderer.transform.localScale = new Vector3(objectBounds.size.x, objectBounds.size.y, 1);
                m_Renderer.transform.position = objectBounds.center;

                for (int rendererIndex = 0; rendererIndex < rendererArray.Length; ++rendererIndex)
                {
                    rendererArray[rendererIndex].enabled = false;
                }

                objectToRender.ChangeLayersRecursively(originalLayer);

                m_Renderer.enabled = true;

                if(m_Renderer.sharedMaterial.HasProperty(RATIO_PROPERTY))
                {
                    m_Renderer.sharedMaterial.SetFloat(RATIO_PROPERTY, START_RATIO);
                }            
            }
        }
    }

    /// <summary>
    /// Releases the texture's GPU memory but keeps the field, so a later Initialize of the same
    /// size reuses the object.
    /// </summary>
    public void ReleaseTexture()
    {
        if (m_RenderTexture != null)
        {
            m_RenderTexture.Release();
        }
    }

    public void BurnOut(Action onComplete)
    {
        m_OnComplete = onComplete;

        m_BurnTimer.m_OnUpdate = UpdateBurn;
        m_BurnTimer.m_OnDone = OnBurnTimerDone;
        // The particle phases add up to this time: a 0.75 delay plus a 1.75 sweep equals the 2.5
        // burn.
        m_BurnTimer.Start(BURN_TIME);

        m_ParticleTimer.m_OnDone = StartParticle;
        m_ParticleTimer.Start(PARTICLE_DELAY);
    }

    private void UpdateBurn()
    {
        if(m_Renderer.material.HasProperty(RATIO_PROPERTY))
        {
            // The ratio falls from START_RATIO to zero along the square of the timer's Ratio, so
            // it starts slowly and speeds up. At a Ratio of 0.5 the square is 0.25, Lerp gives
            // .1375, and the property becomes .4125.
            m_Renderer.material.SetFloat(RATIO_PROPERTY, START_RATIO - (Mathf.Lerp(0f, START_RATIO, m_BurnTimer.Ratio*m_BurnTimer.Ratio)));
        }
    }

    private void StartParticle()
    {
        m_Particles.Play();
        m_ParticleSteering.Initialize(m_ParticleTarget.position);

        // Reuses the same timer for the second phase by swapping its callbacks before restarting
        // it.
        m_ParticleTimer.m_OnDone = OnParticleTimerDone;
        m_ParticleTimer.m_OnUpdate = UpdateParticle;
        m_ParticleTimer.Start(1.75f);
    }

    private void UpdateParticle()
    {
        m_TempV3 = m_Particles.transform.position;

        // Sweeps the emitter from the quad's right edge to its left edge along the squared ratio.
        // At a Ratio of 0.5 it sits a quarter of the width in from the right, at the vertical
        // center.
        m_TempV3.x = m_Renderer.bounds.max.x - m_Renderer.bounds.size.x * (m_ParticleTimer.Ratio*m_ParticleTimer.Ratio);
        m_TempV3.y = m_Renderer.bounds.center.y;
        m_Particles.transform.position = m_TempV3;
    }

    private void OnBurnTimerDone()
    {
        // Forces the ratio to exactly zero and hides the quad before notifying the caller.
        m_Renderer.material.SetFloat(RATIO_PROPERTY, 0f);            
        m_Renderer.enabled = false;

        if (m_OnComplete != null)
        {
            m_OnComplete();
        }
    }

    private void OnParticleTimerDone()
    {
        m_Particles.Stop();
    }


    #endregion
}
