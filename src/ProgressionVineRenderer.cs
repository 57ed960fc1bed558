/*
 * Renders four flower animators, one per vertical band, through a camera into a shared render
 * texture. Each flower quad then shows one band by remapping its mesh UVs. Initialize runs once,
 * from Awake or from the first SetupTargetRenderer call. It creates the texture and a private copy
 * of the base material and points the camera at the texture. Start takes two manual captures and
 * reparents the object under FlowManager's current view once one exists. PlayBloomingAnimation
 * enables the camera and plays the clip on the blooming animator, so the blooming band animates
 * while the other bands keep their captured frames. OnDestroy frees the material copy and the
 * texture and stops any running coroutines.
 */
using TelraTia.LandanoAnimations;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProgressionVineRenderer : MonoBehaviour
{
    #region constants

    /// <summary>
    /// For some reason rendering the render texture at a float value beyond 1f (for example (3.5, 7f, 1f)) makes the rendered image look cropped and/or blurry).
    /// Solution might have to do with texture compression, but I'm not sure.
    /// </summary>
    private static readonly Vector2 RENDER_TEXTURE_SCALE = new Vector2(256, 512);

    /// <summary>
    /// Size of one flower band in camera units, also used as the base local scale of each flower
    /// quad.
    /// </summary>
    private static readonly Vector3 VIEWPORT_SIZE = new Vector3(
        200,
        150,
        1);

    #endregion

    #region enums

    /// <summary>
    /// Each state selects a band of the render texture. Blooming1 and Blooming2 share the blooming
    /// band and differ only in the clip played.
    /// </summary>
    public enum eAnimationState
    {
        Blossom,
        Blooming1,
        Blooming2,
        Bloomed1,
        Bloomed2,
    }

    #endregion

    #region serialized members

    [Header("Flower Templates")]

    [SerializeField] private Transform m_Blossom = null;

    /// <summary>
    /// Each animator below is found in its template's children during Initialize.
    /// </summary>
    private LandanoAnimator m_BlossomAnim = null;

    [SerializeField] private Transform m_Blooming = null;

    private LandanoAnimator m_BloomingAnim = null;

    [SerializeField] private Transform m_Bloomed1 = null;

    private LandanoAnimator m_Bloomed1Anim = null;

    [SerializeField] private Transform m_Bloomed2 = null;

    private LandanoAnimator m_Bloomed2Anim = null;

    [Header("Capture Requirements")]

    [SerializeField] private Camera m_Camera = null;

    [SerializeField] private Material m_BaseMaterial = null;

    #endregion

    #region private members

    /// <summary>
    /// Guards Initialize, since both Awake and SetupTargetRenderer call it.
    /// </summary>
    private bool m_IsInitialized;

    private Coroutine m_Capture;

    private Coroutine m_ParentToScene;

    private RenderTexture m_Texture;

    [SerializeField] private float m_RenderTextureScaleModifier = 1f;
    #endregion

    #region regular methods

    void Awake()
    {
        Initialize();
    }

    void Start()
    {
        // A texture exists only when the camera and base material were both assigned, so the
        // capture is skipped otherwise.
        if (m_Texture != null)
            m_Capture = StartCoroutine(Capture());

        m_ParentToScene = StartCoroutine(ParentToScene());
    }

    void OnDestroy()
    {
        if (m_Camera != null && m_BaseMaterial != null)
        {
            // This is the copy made in Initialize, not the assigned asset, so destroying it leaves
            // the shared material untouched.
            Destroy(m_BaseMaterial);
            m_BaseMaterial = null;
        }

        if (m_Texture != null)
        {
            m_Texture.Release();
            m_Texture = null;
        }

        if (m_Capture != null)
        {
            StopCoroutine(m_Capture);
            m_Capture = null;
        }

        if (m_ParentToScene != null)
        {
            StopCoroutine(m_ParentToScene);
            m_ParentToScene = null;
        }
    }

    /// <summary>
    /// Initializes first, so a call that arrives before Awake still finds the material and texture
    /// ready.
    /// </summary>
    public void SetupTargetRenderer(eAnimationState state, Renderer target, float textureScale)
    {
        Initialize();

        Vector2[] uv = new Vector2[4];

        switch (state)
        {
            case eAnimationState.Blossom:
                // Each case sets the four corners of one quarter-height band: 0 to 0.25 for
                // blossom, 0.25 to 0.5 for blooming, 0.5 to 0.75 for bloomed1 and 0.75 to 1 for
                // bloomed2.
                uv[0] = new Vector2(0f, 0f);
                uv[1] = new Vector2(1f, 0.25f);
                uv[2] = new Vector2(1f, 0f);
                uv[3] = new Vector2(0f, 0.25f);
                break;
            case eAnimationState.Blooming1:
            case eAnimationState.Blooming2:
                uv[0] = new Vector2(0f, 0.25f);
                uv[1] = new Vector2(1f, 0.5f);
                uv[2] = new Vector2(1f, 0.25f);
                uv[3] = new Vector2(0f, 0.5f);
                break;
            case eAnimationState.Bloomed1:
                uv[0] = new Vector2(0f, 0.5f);
                uv[1] = new Vector2(1f, 0.75f);
                uv[2] = new Vector2(1f, 0.5f);
                uv[3] = new Vector2(0f, 0.75f);
                break;
            case eAnimationState.Bloomed2:
                uv[0] = new Vector2(0f, 0.75f);
                uv[1] = new Vector2(1f, 1f);
                uv[2] = new Vector2(1f, 0.75f);
                uv[3] = new Vector2(0f, 1f);
                break;
        }

        MeshFilter meshFilter = target.GetComponent<MeshFilter>();
        // Reading MeshFilter.mesh gives the renderer its own mesh instance, so each flower can
        // keep different UVs. CleanupTargetRenderers destroys those instances.
        meshFilter.mesh.uv = uv;
        meshFilter.mesh.UploadMeshData(false);

        target.sharedMaterial = m_BaseMaterial;
        // With the default 0.8 scale this gives 160x120x0.8.
        target.transform.localScale = VIEWPORT_SIZE * textureScale;
    }

    public void CleanupTargetRenderers(List<Renderer> targets)
    {
        MeshFilter meshFilter = null;
        for (int i = 0; i < targets.Count; i++)
        {
            meshFilter = targets[i].GetComponent<MeshFilter>();
            Destroy(meshFilter.sharedMesh);
            meshFilter.sharedMesh = null;
        }
    }

    public float PlayBloomingAnimation(eAnimationState state)
    {
        // Enabling the camera lets the blooming band update every frame during the clip, rather
        // than only from the renders in Capture.
        m_Camera.enabled = true;
        m_BloomingAnim.Play(state.ToString());

        return m_BloomingAnim.GetAnimationClipLength(state.ToString());
    }

    private void Initialize()
    {
        if (!m_IsInitialized)
        {
            if (m_Camera != null && m_BaseMaterial != null)
            {
                // The casts to int truncate. A modifier of 1.5 gives 384x768, and 1 gives 256x512.
                Vector2 scale = RENDER_TEXTURE_SCALE * m_RenderTextureScaleModifier;
                m_Texture = RenderTexture.GetTemporary((int)scale.x, (int)scale.y, 0, RenderTextureFormat.ARGB32);
                // The material is copied so this vine's texture does not overwrite the shared
                // asset's main texture for other vines.
                m_BaseMaterial = Instantiate(m_BaseMaterial);
                m_BaseMaterial.mainTexture = m_Texture;
                m_Camera.targetTexture = m_Texture;
                // The ortho size is twice the viewport height (half of four heights) so the camera
                // spans four bands, one per state, stacked vertically; the aspect is set to match.
                m_Camera.orthographicSize = VIEWPORT_SIZE.y * 2;
                m_Camera.aspect = VIEWPORT_SIZE.x / (m_Camera.orthographicSize * 2);
            }

            m_BlossomAnim = m_Blossom.GetComponentInChildren<LandanoAnimator>();
            m_BlossomAnim.PlayAutomatically = false;
            m_BlossomAnim.Play(eAnimationState.Blossom.ToString());

            m_BloomingAnim = m_Blooming.GetComponentInChildren<LandanoAnimator>();
            m_BloomingAnim.PlayAutomatically = false;
            // The blooming animator starts on the Blossom clip, so the next flower looks unopened
            // until PlayBloomingAnimation switches the clip.
            m_BloomingAnim.Play(eAnimationState.Blossom.ToString());

            m_Bloomed1Anim = m_Bloomed1.GetComponentInChildren<LandanoAnimator>();
            m_Bloomed1Anim.PlayAutomatically = false;
            m_Bloomed1Anim.Play(eAnimationState.Bloomed1.ToString());

            m_Bloomed2Anim = m_Bloomed2.GetComponentInChildren<LandanoAnimator>();
            m_Bloomed2Anim.PlayAutomatically = false;
            m_Bloomed2Anim.Play(eAnimationState.Bloomed2.ToString());

            m_IsInitialized = true;
        }
    }

    // Ensures that blurriness caused by screen resolution doesn't show when flowers are capture in the render texture.
    private IEnumerator Capture()
    {
        // Two renders, each at the end of separate frames. The handle is cleared at the end so
        // OnDestroy does not stop a finished coroutine.
        yield return new WaitForEndOfFrame();
        m_Camera.Render();
        yield return null;
        yield return new WaitForEndOfFrame();
        m_Camera.Render();

        m_Capture = null;
    }

    private IEnumerator ParentToScene()
    {
        if (!FlowManager.IsInstanceNull)
        {
            // Waits a frame at a time until a view exists. The step is skipped entirely when there
            // is no FlowManager instance.
            while (FlowManager.Instance.CurrentView == null)
                yield return null;

            transform.parent = FlowManager.Instance.CurrentView.transform;
        }

        m_ParentToScene = null;
    }

    #endregion
}
