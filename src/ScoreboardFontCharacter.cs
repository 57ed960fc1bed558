/*
 * Swaps a scoreboard character either instantly or by cross-fading between two text meshes. For a
 * fade, the new text goes on the hidden second mesh, which fades in while the first fades out. On
 * completion the first mesh takes the new text, the second is hidden again and both renderers go
 * back to the shared material. Renderers and material are fetched lazily through properties.
 */
using System;
using UnityEngine;
using TelraTia.Extensions;
using JalriZa.Extensions;

public class ScoreboardFontCharacter : MonoBehaviour
{
    #region constants

    const float TIME_FOR_FADE = 1f;

    #endregion

    #region static members

    /// <summary>
    /// Static, so every instance uses the shared material taken from whichever instance first
    /// fetched its renderers.
    /// </summary>
    private static Material m_SharedMaterial = null;

    #endregion

    #region private members

    private Action m_OnPayoffComplete = null;

    #endregion

    #region serialized members

    [SerializeField] private TextMesh m_TextMesh1;
    [SerializeField] private TextMesh m_TextMesh2;

    #endregion

    #region protected members

    private Renderer m_Renderer1;
    private Renderer m_Renderer2;

    private string m_TextToSet = string.Empty;

    #endregion

    #region properties

    /// <summary>
    /// Width of the first mesh's world-space bounds.
    /// </summary>
    public float MeshWidth { get { return Renderer1.bounds.size.x; } }

    private Renderer Renderer1
    {
        get
        {
            if (m_Renderer1 == null) GetTextRenderersAndMaterial();
            return m_Renderer1;
        }
    }

    private Renderer Renderer2
    {
        get
        {
            if (m_Renderer2 == null) GetTextRenderersAndMaterial();
            return m_Renderer2;
        }
    }

    private Material SharedMaterial
    {
        get
        {
            if (m_SharedMaterial == null) GetTextRenderersAndMaterial();
            return m_SharedMaterial;
        }
    }

    #endregion

    #region regular methods

    private void Awake()
    {
        m_TextMesh2.gameObject.SetActive(false);
    }

    public void SetCharacter(string text, bool immediate = false, Action onComplete = null)
    {
        if (immediate)
        {
            m_TextMesh1.text = text;

            if (onComplete != null)
                onComplete();

            return;
        }

        // The fade path keeps the text and callback in fields until OnFadeComplete applies them.
        m_OnPayoffComplete = onComplete;
        m_TextToSet = text;

        StartFade();
    }

    private void StartFade()
    {
        Renderer2.gameObject.SetActive(true);
        // Reading Renderer.material creates a per-renderer copy. The alpha starts at zero so the
        // fade-in begins invisible.
        Color color = Renderer2.material.color; color.a = 0; Renderer2.material.color = color;

        m_TextMesh2.text = m_TextToSet;

        // Prepare target text and start fade.
        this.StartStoppableCoroutine(Renderer1.FadeRenderer(0f, TIME_FOR_FADE, OnFadeComplete));
        // Both fades are given OnFadeComplete, so it can run once per fade.
        this.StartStoppableCoroutine(Renderer2.FadeRenderer(1f, TIME_FOR_FADE, OnFadeComplete));
    }

    private void OnFadeComplete()
    {
        m_TextMesh2.gameObject.SetActive(false);
        m_TextMesh1.text = m_TextToSet;

        // Restoring the shared material drops the faded copies, so the first mesh shows its new
        // text at the shared material's own alpha.
        Renderer1.material = SharedMaterial;
        Renderer2.material = SharedMaterial;

        if (m_OnPayoffComplete != null)
        {
            m_OnPayoffComplete();
            // The callback is cleared after its first run, so a second completion does not call it
            // again.
            m_OnPayoffComplete = null;
        }
    }

    private void GetTextRenderersAndMaterial()
    {
        m_Renderer1 = m_TextMesh1.GetComponent<Renderer>();
        m_Renderer2 = m_TextMesh2.GetComponent<Renderer>();
        m_SharedMaterial = m_Renderer1.sharedMaterial;
    }
    #endregion
}
