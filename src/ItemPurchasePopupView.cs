/*
 * Runs a popup that offers one locked item for sale. OnViewLoaded reads optional parameters
 * (screenshot, activity, item object, id and price), passes them to ItemPurchaseManager and
 * shrinks the panel to zero. Opening blurs the background through the blur camera, takes a
 * screenshot, fades that in, scales the panel up, may start a fairy tutorial, and only then calls
 * the base opening. Closing stores that the tutorial is done, waits for the fairy if needed,
 * scales the panel down, and calls the base closing when the tween ends. A successful purchase
 * closes the popup with the item id, and a failed one goes to the ember store.
 */
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TelraTia.Voiceovers;
using JalriZa.Extensions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ItemPurchasePopupView : View
{
    private const float BLUR_TIME = 0.25f;
    private const string CLOSE_ACTION = "CLOSE";

    [Header("Screenshot")]
    [SerializeField] protected Transform m_ScreenshotAnchor;
    [SerializeField] protected Renderer m_ScreenshotRenderer;

    [Header("Blur Effect")]
    [SerializeField] protected CameraScreenshot m_BlurCamera;
    protected RuntimeBlurChanger m_Blur;
    [SerializeField] protected Renderer m_BlurRenderer;
    [SerializeField] private GameObject m_BasePopupPanel;   // Gameobject for everything that we want to scale up and down

    [SerializeField] private UIButton m_CloseButton;
    [SerializeField] private UIButton m_CloseBackgroundButton;

    // Purchase
    [SerializeField] private UIButton m_ItemPurchaseButton;
    [Header("Manager")]
    [SerializeField] private ItemPurchaseManager m_ItemPurchaseManager;

    [Header("Fairy Guide")]
    [SerializeField] private HintFairyGuideBehaviour m_FairyGuide;
    [SerializeField] private Transform m_FairyGuideTapTransform;
    [SerializeField] private Transform m_FairyGuideIdleTransform;
    /// <summary>
    /// Becomes true only in OnScaleUpComplete when the tutorial starts; the focus handlers and
    /// RemoveFairy check it before touching the fairy.
    /// </summary>
    private bool m_InFtux;

    [SerializeField] private PopUpEmberUI m_EmberController;

    //Activity
    public const string ACTIVITY_PARAMETER = "ACTIVITY";
    /// <summary>
    /// ClosePopup returns this under ITEM_PURCHASED after a successful purchase.
    /// </summary>
    private string m_ItemId = string.Empty;
    public const string ITEM_GAMEOBJECT_PARAMETER = "ITEM_GAMEOBJECT";
    public const string ITEM_ID_PARAMETER = "ITEM_ID";
    public const string PRICE_PARAMETER = "PRICE";

    private ActivityScrollableObject.eActivity m_TheActivity = ActivityScrollableObject.eActivity.NONE;

    //Returns the item id to unlock it if the popup action was purchase.
    public const string ITEM_PURCHASED = "BOUGHT_ITEM";
    public const string PURCHASE_FTUX_COMPLETE = "PURCHASE_FTUX_COMPLETE";

    /// <summary>
    /// Set by the purchase button. ClosePopup checks it to decide whether to return the item id,
    /// and OnViewClosed checks it to decide whether to stop the voiceover.
    /// </summary>
    private bool m_PurchaseComplete;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        base.OnViewLoaded(parameters);
        m_ScreenshotAnchor.localScale = CameraScreenshot.GetScreenshotScale();

        // Only use screenshot and blur effect when present
        if (parameters.ContainsKey("SCREENSHOT"))
        {
            // The screenshot is cast with as, so a value that is not a Texture gives a null
            // texture. m_Blur is set only here, so with no screenshot BlurTexture goes straight to
            // OnTransitionComplete.
            m_ScreenshotRenderer.material.mainTexture = parameters["SCREENSHOT"] as Texture;

            m_Blur = m_BlurCamera.GetComponentInChildren<RuntimeBlurChanger>();
            // Stays hidden until FadeBlurIn shows it.
            m_BlurRenderer.enabled = false;
        }
        else
        {
            // Hide renderers
            m_ScreenshotRenderer.enabled = false;
            m_BlurRenderer.enabled = false;
        }

        // If a parameter is absent, the manager gets these defaults.
        int itemCost = 0;
        GameObject theItem = null;

        if (parameters.ContainsKey(ACTIVITY_PARAMETER))
        {
            // These are direct casts, so a value of the wrong type throws InvalidCastException.
            m_TheActivity = (ActivityScrollableObject.eActivity)parameters[ACTIVITY_PARAMETER];
        }

        if (parameters.ContainsKey(ITEM_GAMEOBJECT_PARAMETER))
        {
            theItem = (GameObject)parameters[ITEM_GAMEOBJECT_PARAMETER];
            LandanoSprite[] sprites = theItem.GetComponentsInChildren<LandanoSprite>();
            for (int i = 0; i < sprites.Length; i++)
            {
                // Sets every sprite of the passed item to full alpha.
                sprites[i].Alpha = 1.0f;
            }
        }

        if (parameters.ContainsKey(ITEM_ID_PARAMETER))
        {
            m_ItemId = (string)parameters[ITEM_ID_PARAMETER];
            Telemetry.Collection_LockedBox_Clicked(m_ItemId);
        }

        if (parameters.ContainsKey(PRICE_PARAMETER))
        {
            itemCost = (int)parameters[PRICE_PARAMETER];

        }

        if (m_ItemPurchaseManager != null)
        {
            m_ItemPurchaseManager.Initialize(m_TheActivity, theItem, m_ItemId, itemCost);
        }

        // Scale the popup panel down to nothing
        if (m_BasePopupPanel != null)
        {
            // Starts at zero so that OnTransitionComplete can grow it to full size.
            m_BasePopupPanel.transform.localScale = Vector3.zero;
        }

        // Add the button listeners
        if (m_ItemPurchaseButton != null)
        {
            // Added on each load and removed in OnDestroy; the close listeners are added once in
            // Awake.
            m_ItemPurchaseButton.ButtonFiredResponse += OnItemPurchaseButtonTapped;
        }
    }

    /**
     * Blur the background, fade, and transition to next view
    */
    protected override void StartOpeningSequence()
    {
        BlurTexture();
    }

    protected override void StartClosingSequence()
    {
        // The chain is RemoveFairy, then FadeOut, then OnScaleDown, so the base closing waits for
        // the fairy and the shrink animation.
        RemoveFairy();
    }

    protected override void OnViewClosed()
    {
        PauseManager.Instance.VOPausable = true;
        PauseManager.Instance.Resume();
        StopAllCoroutines();
        // Stops the voiceover only for DECOR popups closed without a purchase, once the room has
        // been viewed.
        if (m_TheActivity == ActivityScrollableObject.eActivity.DECOR && !m_PurchaseComplete && SaveManager.Instance.HasViewedRoom)
        {
            VoiceoverManager.Instance.StopCurrent();
        }
        base.OnViewClosed();
    }

    public override void LoseFocus(Dictionary<string, object> parameters)
    {
        if (m_EmberController != null)
        {
            m_EmberController.gameObject.SetActive(false);
        }
        if (m_InFtux)
        {
            // Moves the fairy to its idle spot while another view is on top; GainFocus plays the
            // tap hint again.
            m_FairyGuide.SetFairyAtTransform(m_FairyGuideIdleTransform);
            m_FairyGuide.StopHint();
        }
        base.LoseFocus(parameters);
    }

    public override void GainFocus(Dictionary<string, object> parameters)
    {
        if (m_EmberController != null)
        {
            m_EmberController.UpdateEmberCounter(0.0f);
            m_EmberController.gameObject.SetActive(true);
        }
        if (m_ItemPurchaseManager != null)
        {
            // Refreshes the manager when focus returns, for example after the ember store popup.
            m_ItemPurchaseManager.Refresh();
        }
        if(m_InFtux)
        {
            m_FairyGuide.PlayTapMeHint();
        }
        base.GainFocus(parameters);
    }

    protected override void Awake()
    {
        base.Awake();

        if (m_CloseButton != null)
        {
            m_CloseButton.ButtonFiredResponse += ClosePopup;
        }
        if (m_CloseBackgroundButton != null)
        {
            m_CloseBackgroundButton.ButtonFiredResponse += ClosePopup;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (m_ItemPurchaseButton != null)
        {
            m_ItemPurchaseButton.ButtonFiredResponse -= OnItemPurchaseButtonTapped;
        }
        if (m_CloseButton != null)
        {
            m_CloseButton.ButtonFiredResponse -= ClosePopup;
        }
        if (m_CloseBackgroundButton != null)
        {
            m_CloseBackgroundButton.ButtonFiredResponse -= ClosePopup;
        }
    }

    private void ClosePopup()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        if (m_PurchaseComplete)
        {
            parameters.Add(ITEM_PURCHASED, m_ItemId);
        }

        FlowManager.Instance.TriggerAction(CLOSE_ACTION, parameters);
    }

    /**
     * Begin blur effect, and plan appropriate response when completed
    */
    private void BlurTexture()
    {
        if (m_Blur != null)
        {
            // The callback is set before Blur starts, so OnBlurComplete receives the completion.
            m_Blur.m_BlurComplete = OnBlurComplete;
            m_Blur.Blur(0.0f);
        }
        else
        {
            OnTransitionComplete();
        }
    }

    private void OnBlurComplete()
    {
        // Takes a screenshot of the blurred camera view and passes it on in OnBlurScreenshotTaken.
        m_BlurCamera.TakeScreenshot(OnBlurScreenshotTaken);
    }

    /**
    * A new blurred screenshot has been generated.  Replace the current blurred screenshot, shut the blur camera off, and
    * fade in the new screenshot
    */
    private void OnBlurScreenshotTaken(Texture texture)
    {
        m_BlurRenderer.material.mainTexture = texture;
        // Removing the blur is safe at this point because the captured texture already holds the
        // blurred image.
        m_Blur.UnBlur(0.0f);
        FadeBlurIn();
    }

    private void FadeBlurIn()
    {
        m_BlurRenderer.enabled = true;
        m_BlurRenderer.SetRendererAlpha(0.0f);
        // Fades from alpha 0 to 1 over BLUR_TIME (0.25 s), then runs OnTransitionComplete.
        this.StartStoppableCoroutine(m_BlurRenderer.FadeRenderer(1.0f, BLUR_TIME, OnTransitionComplete));
    }

    private void FadeOut()
    {
        if (m_BasePopupPanel != null)
        {
            // Animate the popup down to nothing
            Hashtable scaleParams = new Hashtable();
            scaleParams.Add("scale", Vector3.zero);
            scaleParams.Add("time", BLUR_TIME);
            scaleParams.Add("easetype", iTween.EaseType.easeInOutCubic);
            // iTween calls the completion handler by its method name on the oncompletetarget
            // object, so the name comes from the delegate.
            scaleParams.Add("oncomplete", ((System.Action)OnScaleDown).Method.Name);
            scaleParams.Add("oncompletetarget", gameObject);
            iTween.ScaleTo(m_BasePopupPanel, scaleParams);
        }

        // The blur fades over 0.4 s while the panel shrinks over 0.25 s; the base closing starts
        // from OnScaleDown, which fires when the shrink ends.
        this.StartStoppableCoroutine(m_BlurRenderer.FadeRenderer(0.0f, 0.4f));
    }

    /**
     * Clean up the transition objects, then allow the creation of the new view.
     * 
     * Pre-condition: BlurTexture or equivalent has been called
    */
    private void OnTransitionComplete()
    {
        m_ScreenshotRenderer.enabled = false;
        // Destroys the instanced material that held the screenshot texture, then clears the
        // reference so the renderer holds no material.
        Destroy(m_ScreenshotRenderer.material);
        m_ScreenshotRenderer.sharedMaterial = null;

        if (m_BasePopupPanel != null)
        {
            // Animate the popup to center and quickly scale it up
            Hashtable scaleParams = new Hashtable();
            scaleParams.Add("scale", Vector3.one);
            // Grows from zero to full size in 0.15 s; the base opening waits for
            // OnScaleUpComplete.
            scaleParams.Add("time", 0.15f);
            scaleParams.Add("easetype", iTween.EaseType.easeInCubic);
            scaleParams.Add("oncomplete", ((System.Action)OnScaleUpComplete).Method.Name);
            scaleParams.Add("oncompletetarget", gameObject);
            iTween.ScaleTo(m_BasePopupPanel, scaleParams);
        }
    }

    /**
     * Animation has wrapped up, start the opening sequence
    */
    private void OnScaleUpComplete()
    {
        // The tutorial runs only when PURCHASE_FTUX_COMPLETE has not been saved as true (it reads
        // as false by default) and a fairy guide is assigned.
        if (!SaveManager.Instance.Load(PURCHASE_FTUX_COMPLETE, false) && m_FairyGuide != null)
        {
            m_FairyGuide.Initialize();
            m_FairyGuide.SetIdlePosition(m_FairyGuideTapTransform);
            m_FairyGuide.PlayTapMeHint();
            m_InFtux = true;
        }
        base.StartOpeningSequence();

    }

    private void OnScaleDown()
    {
        base.StartClosingSequence();
    }

    private void OnItemPurchaseButtonTapped()
    {
        // On failure the popup stays open behind the ember store popup, and GainFocus refreshes it
        // when the player returns.
        m_PurchaseComplete = m_ItemPurchaseManager.PurchaseItem();
        if(m_PurchaseComplete == false)
        {
            FlowManager.Instance.TriggerAction("GO_TO_EMBER_STORE_POPUP");
        }
        else // Animate the popup to be slightly bigger and close the popup with the item ID to unlock
        {
            ScaleUpPopup();
        }
        
    }

    // Animate the popup to be slightly bigger and close the popup with the item ID to unlock
    private void ScaleUpPopup()
    {
        if(m_BasePopupPanel != null)
        {
            Hashtable scaleParams = new Hashtable();
            // Grows the panel to 1.2 in x and y over 0.25 s. ClosePopup is called right away and
            // does not wait for the tween.
            scaleParams.Add("scale", new Vector3(1.2f, 1.2f, 1.0f));
            scaleParams.Add("time", BLUR_TIME);
            scaleParams.Add("easetype", iTween.EaseType.easeInCubic);
            iTween.ScaleTo(m_BasePopupPanel, scaleParams);
        }

        ClosePopup();
    }

    private void RemoveFairy()
    {
        if (m_InFtux)
        {
            // The flag is saved before the hint stops so the tutorial does not run again; StopHint
            // continues into FadeOut once the hint ends.
            SaveManager.Instance.Save(PURCHASE_FTUX_COMPLETE, true);
            m_FairyGuide.StopHint(FadeOut);
        }
        else
        {
            FadeOut();
        }
    }
}
