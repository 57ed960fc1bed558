/*
 * Base for in-game popups that sit over a screenshot of the game, optionally replaced by a blurred
 * copy. OnViewLoaded puts the screenshot from the flow parameters on a renderer and, only then,
 * finds the blur component. BlurTexture either runs the chain blur, OnBlurComplete, screenshot of
 * the blurred view, unblur, 0.25 s fade of the blur renderer, ending in OnBlurFadeIn, or calls
 * OnBlurFadeIn straight away when there is no blur component.
 */
using TelraTia.Extensions;
using JalriZa.Extensions;
using UnityEngine;

public class InGamePopupView : View
{
    public const string FLOW_PARAMETER_SCREENSHOT = "Screenshot";
#pragma warning disable 108, 114
    [Header("Screenshot")]
    [SerializeField] protected Transform m_ScreenshotAnchor;
    [SerializeField] protected Renderer  m_ScreenshotRenderer;

    [Header("Blur Effect")]
    [SerializeField] protected CameraScreenshot m_BlurCamera;
    protected RuntimeBlurChanger m_Blur;
    [SerializeField] protected Renderer  m_BlurRenderer;
#pragma warning restore 108, 114

    public override void OnViewLoaded(System.Collections.Generic.Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);

        m_ScreenshotAnchor.localScale = CameraScreenshot.GetScreenshotScale();

        // Needs both the key and a Texture value; otherwise m_Blur stays null, which makes
        // BlurTexture skip the blur chain.
        if (parameters.ContainsKey(FLOW_PARAMETER_SCREENSHOT) && parameters[FLOW_PARAMETER_SCREENSHOT] is Texture)
        {
            m_ScreenshotRenderer.material.mainTexture = parameters[FLOW_PARAMETER_SCREENSHOT] as Texture;

            m_Blur = m_BlurCamera.GetComponentInChildren<RuntimeBlurChanger>();
            m_BlurRenderer.enabled = false;
        }
        else
        {
            m_ScreenshotRenderer.enabled = false;
            m_BlurRenderer.enabled = false;
        }
    }

    protected void BlurTexture()
    {
        if (m_Blur != null)
        {
            m_Blur.m_BlurComplete = OnBlurComplete;
            m_Blur.Blur(0.0f);
        }
        else
        {
            OnBlurFadeIn();
        }
    }

    protected void OnBlurComplete()
    {
        m_BlurCamera.TakeScreenshot(OnBlurScreenshotTaken);
    }

    private const float BLUR_TIME = 0.25f;

    private void OnBlurScreenshotTaken(Texture texture)
    {
        m_BlurRenderer.material.mainTexture = texture;
        m_Blur.UnBlur(0.0f);
        FadeBlurIn();
    }

    protected void FadeBlurIn()
    {
        m_BlurRenderer.enabled = true;
        m_BlurRenderer.SetRendererAlpha(0.0f);

        this.StartStoppableCoroutine(
            m_BlurRenderer.FadeRenderer(1.0f, BLUR_TIME, OnBlurFadeIn));
    }

    protected void FadeBlurOut(System.Action onDone = null)
    {           
        this.StartStoppableCoroutine(
            m_BlurRenderer.FadeRenderer(0.0f, BLUR_TIME, onDone));
    }

    protected virtual void OnBlurFadeIn()
    {
        m_ScreenshotRenderer.enabled = false;
        // Reading .material earlier gave the renderer its own material instance; destroying it
        // here frees that copy once the screenshot is hidden.
        Object.Destroy(m_ScreenshotRenderer.material);
        m_ScreenshotRenderer.sharedMaterial = null;
    }
}
