/*
 * Captures one image into a RenderTexture and hands it to a caller's callback. TakeScreenshot
 * creates the texture through the tier methods and hides the listed objects. It then either
 * renders the attached camera into the texture at the end of the frame or, with no camera, copies
 * the screen pixels into it; both paths restore the objects and pass the texture on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraScreenshot : MonoBehaviour, ITieredOptimization
{
    //=========================================
    // constants
    //=========================================

    //=========================================
    // enums
    //=========================================

    //=========================================
    // delegates
    //=========================================

    //=========================================
    // callbacks
    //=========================================

    //=========================================
    // events
    //=========================================

    //=========================================
    // properties
    //=========================================

    //=========================================
    // public
    //=========================================

    //=========================================
    // protected
    //=========================================

    //=========================================
    // private
    //=========================================
    private RenderTexture m_RenderTexture;
    private System.Action<Texture> m_OnScreenshotTaken;
    private float m_CameraSize;
    private float m_CameraAspect = 1f;
    private Camera m_Camera;

    [SerializeField]
    private List<GameObject> m_HiddenObjects = new List<GameObject>();

    //=========================================
    // Methods
    //=========================================
    public void TakeScreenshot(System.Action<Texture> onScreenshotTaken)
    {
        m_OnScreenshotTaken = onScreenshotTaken;

        if(m_Camera == null)
            m_Camera = GetComponent<Camera>();

        // m_RenderTexture is assigned only in the tier methods below, so the texture exists only
        // if this call runs one of them.
        TieredOptimizationHelper.Optimize(this);

        for(int i = 0; i < m_HiddenObjects.Count; ++i)
            m_HiddenObjects[i].SetActive(false);

        if(m_Camera != null)
        {
            m_CameraSize = m_Camera.orthographicSize;
            m_CameraAspect = m_Camera.aspect;
            m_Camera.targetTexture = m_RenderTexture;
            // Writing the saved size and aspect back after targetTexture is set pins them, so the
            // render keeps the on-screen framing rather than the texture's shape.
            m_Camera.orthographicSize = m_CameraSize;
            m_Camera.aspect = m_CameraAspect;
            StartCoroutine(RenderWithCamera());
        }
        else // ui camera doesn't work for some reason so iterate manual
        {
            StartCoroutine(RenderScreenPixels());
        }
    }

    public static Vector3 GetScreenshotScale()
    {
        Camera camera = CameraManager.Instance.GUICamera;

        Vector3 retVal = Vector3.one;
        // World size of the GUI camera view: e.g. orthographic size 5 and aspect 1.6 give 10 high
        // and 16 wide, with z 1.
        retVal.y = camera.orthographicSize * 2;
        retVal.x = retVal.y * camera.aspect;
        return retVal;
    }

    private IEnumerator RenderWithCamera()
    {
        yield return new WaitForEndOfFrame();

        m_Camera.Render();
        // Clearing the target returns the camera to the screen after the single render.
        m_Camera.targetTexture = null;

        OnScreenshotTaken();
    }

    private IEnumerator RenderScreenPixels()
    {
        Texture2D temp = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);

        // ReadPixels needs the finished frame, so the read waits for the end of the frame.
        yield return new WaitForEndOfFrame();

        temp.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // Uploads without mipmaps and drops the CPU copy; the blit then scales the screen image to
        // the texture size, e.g. 1920 by 1080 into 1024 by 512.
        temp.Apply(false, true);
        Graphics.Blit(temp, m_RenderTexture);
        Destroy(temp);

        OnScreenshotTaken();
    }

    private void OnScreenshotTaken()
    {
        for(int i = 0; i < m_HiddenObjects.Count; ++i)
            m_HiddenObjects[i].SetActive(true);

        // The callback is called without a null check, so callers must pass one; the texture is
        // then dropped here and left to the caller.
        m_OnScreenshotTaken(m_RenderTexture);
        m_OnScreenshotTaken = null;
        m_RenderTexture = null;
    }

    #region ITieredOptimization

    public virtual void HighEndOptimization()
    {
        m_RenderTexture = new RenderTexture(Screen.width, Screen.height, 0);
    }

    public virtual void MidEndOptimization()
    {
        // No tier gives the texture a depth buffer; the lower tiers use fixed sizes with the width
        // twice the height.
        m_RenderTexture = new RenderTexture(2048, 1024, 0);
    }

    public virtual void LowEndOptimization()
    {
        m_RenderTexture = new RenderTexture(1024, 512, 0);
    }

    public virtual void LowEndAndroidOptimization()
    {
        LowEndOptimization();
    }

    #endregion
}
