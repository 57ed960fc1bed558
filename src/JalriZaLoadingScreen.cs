using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TelraTia.LandanoAnimations;
using TelraTia.Extensions;
using JalriZa.Extensions;
/**
 * This class displays a loading screen. It relays on the LoadingScreen class.
 * The class by default, displays a white loading screen. However, it can also
 * search for a loading screen gameanim in the resources folder. 
 */ 
public class JalriZaLoadingScreen : LoadingScreen
{
    public const string LOADING_SCREEN_TYPE_KEY = "LOADING_SCREEN_TYPE";
    public const string LOADING_SCREEN_SHOT = "LOADING_SCREEN_SHOT";
    public enum eLoadingScreenType
    {
        WHITE,
        TREES,
        FADE_TO_WHITE
    }

    private const string CLOSE_ANIMATION_NAME = "StartAnim";
    private const string OPEN_ANIMATION_NAME = "EndAnim";
    private const float CAMERA_ORTHOSIZE_LERP_TO = 450f;
    private const float MAIN_CAMERA_LERP_TO = -75f;
    private const float TREE_ANIM_SCALE = 1.05f;
    private const float TREE_FADE_TIME = 0.5f;

    [Header("Loading Screen Prefabs")]
    [SerializeField] private Renderer m_WhiteLoadingScreen;
    [SerializeField] private string m_TreeLoadingScreenPath;
    // tree loading animator
    private LandanoAnimator m_TreeLoadingAnimation;
    // list of sprites in the tree animation prefab
    private List<LandanoSprite> m_TreeSprites;
    // determines the type of loading screen to be displayed
    private eLoadingScreenType m_LoadingScreenType = eLoadingScreenType.WHITE;
    // used to store the original camera position and ortho size 
    private Vector3 m_OriginalMainCameraPosition;
    private float m_OriginalMainCameraOrthoSize;
    // used to retrieve the LoadingZoomController camera
    private MainMenuView mainMenuView;
    // character camera behaviours on the character camera
    private List<MainMenuCharacterBehaviour> m_CharacterBehaviours = new List<MainMenuCharacterBehaviour>();
    // character camera positions to be lerped to
    private Vector3 m_OriginalCharacterCameraPosition;
    //counter used of animated camera zoom in and out has finished
    private int m_TransitingObjects;
    // used to create delays
    private Timer m_Timer = new Timer(0f);

    [Header("SFX")]
    [SerializeField] private AudioClip m_TreeInSFX;
    [SerializeField] private AudioClip m_TreeOutSFX;

    [Header("Character Lerp Values")]
    [SerializeField] private Vector3 m_CharacterCameraLerpPosition = new Vector3(0f, -248.63f, 180f);
    [SerializeField] private float m_CharacterLerpScaleFactor = 145f;

    private float m_CurrentClipLength;

    void Update() {
        m_Timer.Update();
    }

    protected override void StartShowSequence()
    {
        // first determine what type of loading screen should be shown
        // unless, it is overriden by the flow manager 
        m_LoadingScreenType = eLoadingScreenType.WHITE;

        // The type may arrive as the enum itself or as any object whose ToString() matches an enum
        // name exactly, such as "TREES". Anything else, a missing key or null parameters all leave
        // WHITE.
        if (m_FlowParameters != null  &&  m_FlowParameters.ContainsKey(LOADING_SCREEN_TYPE_KEY) == true)
        {
            if (m_FlowParameters[LOADING_SCREEN_TYPE_KEY] is eLoadingScreenType)
            {
                m_LoadingScreenType = ((eLoadingScreenType)m_FlowParameters[LOADING_SCREEN_TYPE_KEY]);
            }
            else if (System.Enum.IsDefined(typeof(eLoadingScreenType), m_FlowParameters[LOADING_SCREEN_TYPE_KEY].ToString()))
            {
                m_LoadingScreenType = (eLoadingScreenType)System.Enum.Parse(typeof(eLoadingScreenType), m_FlowParameters[LOADING_SCREEN_TYPE_KEY].ToString());
            }
        }

        if ((m_LoadingScreenType == eLoadingScreenType.WHITE) &&
            (m_FlowParameters != null) &&
            (m_FlowParameters.ContainsKey(LOADING_SCREEN_SHOT) == true) &&
            (m_WhiteLoadingScreen != null) &&
            (m_FlowParameters[LOADING_SCREEN_SHOT] is Texture))
        {
            m_WhiteLoadingScreen.material.mainTexture = (m_FlowParameters[LOADING_SCREEN_SHOT] as Texture);
            m_WhiteLoadingScreen.transform.localScale = CameraScreenshot.GetScreenshotScale();
        }

        switch (m_LoadingScreenType)
        {
            //display standard, white screen 
            case eLoadingScreenType.WHITE:
            {
                DisplayWhiteLoadingScreen();
                break;
            }
            //display the tree animation from the assets folder 
            case eLoadingScreenType.TREES:
            {
                StartCoroutine(DisplayTreeLoadingScreen());
                break;
            }
            case eLoadingScreenType.FADE_TO_WHITE:
            {
                DisplayFadeToWhite();
                break;
            }
        }
    }

    protected override void OnShowSequenceStarted()
    {
        if (m_LoadingScreenType == eLoadingScreenType.TREES  &&  m_TreeLoadingAnimation != null)
        {
            AudioManager.Instance.PlayUISFX(m_TreeInSFX, true);

            // in total, 2 objects need to zoom in and out - so the loadingscreen display needs to wait 
            // till both the camera and the characters have zoomed in 
            m_TransitingObjects = 2;

            // store the camera position and zoom - this camera will be lerped from if the characters
            // are present on the main menu
            if (CameraManager.Instance.MainCamera != null)
            {
                m_OriginalMainCameraPosition = CameraManager.Instance.MainCamera.transform.position;
                m_OriginalMainCameraOrthoSize = CameraManager.Instance.MainCamera.orthographicSize;
            }

            m_CurrentClipLength = m_TreeLoadingAnimation.GetAnimationClipLength(CLOSE_ANIMATION_NAME);
            m_TreeLoadingAnimation.Play(CLOSE_ANIMATION_NAME);
            StartCoroutine(m_TreeSprites.FadeLandanoSprites(TREE_FADE_TIME, 1f));
            StartCameraEffect(false, TryOnShown);
            StartCoroutine(GenericFunctions.DelayedCallback(m_CurrentClipLength, TryOnShown));
        }
        else
        {
            OnShown();
        }
    }

    protected override void OnHidingSequenceStarted()
    {
        if (m_LoadingScreenType == eLoadingScreenType.TREES)
        {
            HideTreeLoadingScreen();
        }
        else if (m_LoadingScreenType == eLoadingScreenType.FADE_TO_WHITE)
        {
            // The hide fades the white cover back to alpha 0 over 1 s before reporting hidden.
            this.StartStoppableCoroutine(m_WhiteLoadingScreen.FadeRenderer(0f, 1f, OnFadeFromWhiteDone), false);
        }
        else
        {
            OnHidden();
        }
    }

    /**
     * Zoom into the character camera and the main camera. Player's the "zoom in" animation if
     * playReverse is false, else plays the "zoom out" animation. The onComplete callback is
     * only sent to the main (game) camera.
     */
    private void StartCameraEffect(bool playReverse, System.Action onCompleted = null)
    {
        View currentView = FlowManager.Instance.CurrentView;

        // only zoom in/out camera if previous view is the main menu
        if (currentView is MainMenuView)
        {
            mainMenuView = currentView as MainMenuView;
            // The character list is rebuilt on every call, so characters added or removed between
            // show and hide are picked up.
            m_CharacterBehaviours.Clear();
            m_CharacterBehaviours.AddRange(mainMenuView.GetComponentsInChildren<MainMenuCharacterBehaviour>());

            // Camera and character tweens last exactly as long as the current tree clip, so the
            // zoom and the curtain finish together.
            float lerpTime = m_CurrentClipLength;

            // start camera zoom in/out
            if (mainMenuView.LoadingZoomController != null)
            {
                mainMenuView.LoadingZoomController.Zoom(!playReverse, lerpTime);
            }

            if (mainMenuView.CharacterCamera != null)
            {
                Camera characterCamera = mainMenuView.CharacterCamera;

                if (!playReverse)
                {
                    // lerp camera
                    LerpCameraPosition(characterCamera, characterCamera.transform.position, m_CharacterCameraLerpPosition, lerpTime, null);
                    // lerp character scales
                    foreach (MainMenuCharacterBehaviour character in m_CharacterBehaviours)
                    {
                        if (character != null)
                        {
                            LerpCharacterCameraScale(character.gameObject, character.CameraDependentScaleFactor, m_CharacterLerpScaleFactor, lerpTime);
                        }
                    }
                }
                else
                {
                    // reset camera position
                    m_OriginalCharacterCameraPosition = mainMenuView.CharacterCamera.transform.position;

                    // lerp camera
                    LerpCameraPosition(characterCamera, m_CharacterCameraLerpPosition, m_OriginalCharacterCameraPosition, lerpTime, null);
                    // lerp character scales
                    foreach (MainMenuCharacterBehaviour character in m_CharacterBehaviours)
                    {
                        if (character != null)
                        {
                            // store current scale factor
                            float currentScaleFactor = character.CameraDependentScaleFactor;
                            // set camera's current scale factor to zoom in value so characters don't
                            // have a shrinking animation on start up
                            character.CameraDependentScaleFactor = m_CharacterLerpScaleFactor;
                            LerpCharacterCameraScale(character.gameObject, m_CharacterLerpScaleFactor, currentScaleFactor, lerpTime);
                        }
                    }
                }
            }

            // reset scale + position back to the original values no matter what
            if (CameraManager.Instance.MainCamera != null)
            {
                Camera mainCamera = CameraManager.Instance.MainCamera;
                // Only Y moves, to MAIN_CAMERA_LERP_TO, so the zoom keeps the camera's current X
                // and Z.
                Vector3 LERP_TO_POSITION = new Vector3(mainCamera.transform.position.x, MAIN_CAMERA_LERP_TO, mainCamera.transform.position.z);

                if (!playReverse)
                {
                    // lerp camera
                    LerpCameraSize(mainCamera, CAMERA_ORTHOSIZE_LERP_TO, lerpTime);
                    // This starts from the position stored in OnShowSequenceStarted rather than
                    // the current one. OnShowSequenceStarted must therefore run before this.
                    LerpCameraPosition(mainCamera, m_OriginalMainCameraPosition, LERP_TO_POSITION, lerpTime, onCompleted);
                }
                else
                {
                    // lerp camera
                    mainCamera.orthographicSize = CAMERA_ORTHOSIZE_LERP_TO;
                    LerpCameraSize(mainCamera, m_OriginalMainCameraOrthoSize, lerpTime);
                    LerpCameraPosition(mainCamera, LERP_TO_POSITION, m_OriginalMainCameraPosition, lerpTime, onCompleted);
                }
            }
            else if (onCompleted != null)
            {
                onCompleted();
            }
        }
        else if (onCompleted != null)
        {
            onCompleted();
        }
    }

    /**
     * Lerp a camera from one position to another with an optional callback 
     */
    private void LerpCameraPosition(Camera m_Camera, Vector3 m_From, Vector3 m_To, float time, System.Action onComplete = null)
    {
        m_Camera.transform.position = m_From;
        Hashtable cameraTweenHash = new Hashtable();
        cameraTweenHash.Add("position", m_To);
        cameraTweenHash.Add("islocal", false);
        cameraTweenHash.Add("easetype", iTween.EaseType.linear);
        cameraTweenHash.Add("time", time);

        if (onComplete != null)
        {
            cameraTweenHash.Add("oncompletetarget", gameObject);
            // iTween finds the callback by name through a message sent to this gameObject. Only a
            // method of this component with no arguments works here, which is why TryOnShown and
            // TryOnHidden are passed.
            cameraTweenHash.Add("oncomplete", onComplete.Method.Name);
        }

        iTween.MoveTo(m_Camera.gameObject, cameraTweenHash);
    }

    /**
     * Lerp a camera from one ortho size to another 
     */
    private void LerpCameraSize(Camera m_Camera, float m_EndSize, float time)
    {
        Hashtable cameraTweenHash = new Hashtable();
        cameraTweenHash.Add("from", m_Camera.orthographicSize);
        cameraTweenHash.Add("to", m_EndSize);
        cameraTweenHash.Add("time", time);
        cameraTweenHash.Add("easetype", iTween.EaseType.linear);
        cameraTweenHash.Add("onupdatetarget", gameObject);
        cameraTweenHash.Add("onupdate", "OnMainCameraSizeUpdate");

        iTween.ValueTo(m_Camera.gameObject, cameraTweenHash);
    }

    /**
     * Lerp the scale of the character behaviours 
     */ 
    private void LerpCharacterCameraScale(GameObject m_Object, float m_From, float m_To, float time)
    {
        Hashtable characterTweenHash = new Hashtable();
        characterTweenHash.Add("from", m_From);
        characterTweenHash.Add("to", m_To);
        characterTweenHash.Add("time", time);
        characterTweenHash.Add("easetype", iTween.EaseType.linear);
        characterTweenHash.Add("onupdatetarget", gameObject);
        characterTweenHash.Add("onupdate", "OnCharacterCameraScaleUpdate");

        // The tween runs on this object and feeds every cached character at once. The character
        // list must be filled before this starts, and StartCameraEffect does that.
        iTween.ValueTo(this.gameObject, characterTweenHash);
    }

    /**
     * iTween update for lerping from a main camera ortho size 
     */
    private void OnMainCameraSizeUpdate(float ratio)
    {
        if (CameraManager.Instance.MainCamera != null)
        {
            // The value read here is overwritten straight away, and the tweened ratio is used as
            // the ortho size.
            float newRatio = CameraManager.Instance.MainCamera.orthographicSize;
            newRatio = ratio;
            CameraManager.Instance.MainCamera.orthographicSize = newRatio;
        }
    }

    /**
     * iTween update for lerping from a character css camera scale 
     */ 
    private void OnCharacterCameraScaleUpdate(float ratio)
    {
        // One shared value is written to all characters, so each one ends at the same m_To scale.
        foreach (MainMenuCharacterBehaviour character in m_CharacterBehaviours)
        {
            if (character != null)
            {
                float newRatio = character.CameraDependentScaleFactor;
                newRatio = ratio;
                character.CameraDependentScaleFactor = newRatio;
            }
        }
    }

    /**
     * Displays the standard JalriZa loading screen
     */ 
    private void DisplayWhiteLoadingScreen()
    {
        if (m_WhiteLoadingScreen != null)
        {
            m_WhiteLoadingScreen.gameObject.SetActive(true);
        }

        // For the plain white cover, the base show sequence begins right away.
        base.StartShowSequence();
    }
    /**
     * Displays the standard white loading screen by fading it in
     */ 
    private void DisplayFadeToWhite()
    {
        if (m_WhiteLoadingScreen != null)
        {
            m_WhiteLoadingScreen.gameObject.SetActive(true);
            Color tempColor = m_WhiteLoadingScreen.material.color;
            tempColor.a = 0f;
            m_WhiteLoadingScreen.material.color = tempColor;

            // The cover is set transparent first, then faded to alpha 1 over 1 s. The base show
            // sequence only starts once the fade is done.
            this.StartStoppableCoroutine(m_WhiteLoadingScreen.FadeRenderer(1f, 1f, OnFadeToWhiteDone), false);
        }
        else
        {
            // Display Whtie
            DisplayWhiteLoadingScreen();
        }
    }

    /**
     * Callback for when the white loading screen has taken it's place, show the 
     * MainMenu screen behind it
     */ 
    private void OnFadeToWhiteDone ()
    {
        base.StartShowSequence();        
    }

    private void OnFadeFromWhiteDone()
    {
        OnHidden();
    }


    /**
     * Displays the tree animation. Also zooms the camera in and out if the eCurrentView is
     * MainMenuView 
     */ 
    private IEnumerator DisplayTreeLoadingScreen()
    {
        if (m_WhiteLoadingScreen != null)
        {
            m_WhiteLoadingScreen.gameObject.SetActive(false);
        }

        // Try to load the loading screen resource prefab 
        ResourceRequest request = Resources.LoadAsync<GameObject>(m_TreeLoadingScreenPath);
        yield return request;

        if (request.asset != null)
        {
            m_TreeLoadingAnimation = Instantiate(request.asset as GameObject).GetComponent<LandanoAnimator>();
        }

        if (m_TreeLoadingAnimation != null)
        {
            m_TreeLoadingAnimation.PlayAutomatically = false;
            // The curtain is parented under the loading screen and drawn on the UI layer at a
            // scale of 1.05 on X and Y.
            m_TreeLoadingAnimation.transform.parent = transform;
            m_TreeLoadingAnimation.transform.localPosition = Vector3.zero;
            m_TreeLoadingAnimation.transform.localScale = new Vector3(TREE_ANIM_SCALE, TREE_ANIM_SCALE, 1f);
            m_TreeLoadingAnimation.gameObject.ChangeLayersRecursively("UI");

            m_TreeSprites = new List<LandanoSprite>(m_TreeLoadingAnimation.GetComponentsInChildren<LandanoSprite>());

            for (int i = 0; i < m_TreeSprites.Count; i++)
            {
                // Sprites start invisible, and OnShowSequenceStarted fades them in over
                // TREE_FADE_TIME.
                m_TreeSprites[i].Alpha = 0f;
            }
        }
        else
        {
            // If the prefab fails to load, the type is switched to WHITE. The hide path then takes
            // the OnHidden branch instead of the tree branch.
            m_LoadingScreenType = eLoadingScreenType.WHITE;
            DisplayWhiteLoadingScreen();
            yield break;
        }

        // Add delay
        m_Timer.m_OnDone = OnTimerDone;
        m_Timer.StartTime = 0.1f;
        m_Timer.Start();


        yield break;
    }

    private void OnTimerDone()
    {
        // the flow is setup to have loading time played a short amount before the actual request 
        // starts and trigger the OnShown delegate
        base.StartShowSequence();
    }

    /**
     * Plays the reverse animation for the tree animation and zooms out the camera if the
     * eCurrentView is MainMenuView 
     */ 
    private void HideTreeLoadingScreen()
    {
        if (m_LoadingScreenType == eLoadingScreenType.TREES  &&  m_TreeLoadingAnimation != null)
        {
            AudioManager.Instance.PlayUISFX(m_TreeOutSFX, true);

            // in total, 2 objects need to zoom in and out - so the loadingscreen display needs to wait 
            // till both the camera and the characters have zoomed in and out
            m_TransitingObjects = 2;

            m_CurrentClipLength = m_TreeLoadingAnimation.GetAnimationClipLength(OPEN_ANIMATION_NAME);
            m_TreeLoadingAnimation.Play(OPEN_ANIMATION_NAME);

            // The fade starts TREE_FADE_TIME before the clip ends so the sprites reach zero alpha
            // as it finishes. With a 2 s clip, the fade starts at 1.5 s. A clip shorter than 0.5 s
            // gives a negative delay.
            StartCoroutine(GenericFunctions.DelayedCallback(m_CurrentClipLength - TREE_FADE_TIME, OnTreeAnimationEnding));
            StartCameraEffect(true, TryOnHidden);
            StartCoroutine(GenericFunctions.DelayedCallback(m_CurrentClipLength, TryOnHidden));
        }
        else
        {
            OnHidden();
        }
    }

    private void OnTreeAnimationEnding()
    {
        StartCoroutine(m_TreeSprites.FadeLandanoSprites(TREE_FADE_TIME, 0f));
    }

    private void TryOnHidden()
    {
        m_TransitingObjects--;

        if (m_TransitingObjects <= 0)
        {
            OnHidden();
        }
    }

    private void TryOnShown()
    {
        m_TransitingObjects--;
        // StartCameraEffect calls onCompleted at once when there is no main menu or main camera.
        // The clip-length callback then brings the count to zero, so the show never depends on the
        // zoom running.
        if (m_TransitingObjects <= 0)
        {
            // reset camera to original position 
            if (CameraManager.Instance.MainCamera != null)
            {
                // The zoom ends the screen zoomed in, but the camera is put back while the trees
                // cover it. The next view therefore starts from the stored position and size.
                CameraManager.Instance.MainCamera.transform.position = m_OriginalMainCameraPosition;
                CameraManager.Instance.MainCamera.orthographicSize = m_OriginalMainCameraOrthoSize;
            }

            OnShown();
        }
    }
}
