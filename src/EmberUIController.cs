using System;
using UnityEngine;

/// <summary>
/// Responsible for updating UI panel and
/// exposing functionality to other game objects.
/// </summary>
public class EmberUIController : MonoBehaviour {

    //-- Assets ---------------------------------------------------
    protected EmberUIPanel m_EmberUI;

    //-- Editor Fields --------------------------------------------
    [Header("Prefab Location")]
    [SerializeField] private string m_BasePrefabPath = "Prefabs/Common/EmberUI";
    
    /// <summary>
    /// These three flags are passed straight into EmberUIPanel.Initialize in Awake, so changing
    /// them at runtime has no effect.
    /// </summary>
    [SerializeField] private bool m_ShowPanelAsset;
    [SerializeField] private bool m_HidePanelOnAwake;
    [Header("Panel Options")]
    [SerializeField] private bool m_IsTotalEmberCount = true;

    [Header("Ember Collection")]
    [SerializeField] private bool m_PlayEmberTallySFX;
    [SerializeField] private bool m_PulseIconOnCollect;

    [Header("Ember Store")]
    [SerializeField] private bool m_EnableEmberStore = true;

    /// <summary>
    /// This is the pulse count handed to the panel when m_PulseIconOnCollect is set.
    /// </summary>
    [SerializeField] private int m_PulseIconOnCollectPulseNumber = 1;

    //-- Properties -----------------------------------------------
    /// <summary>
    /// The transform of the emeber panel - used for cinematic panning
    /// </summary>
    public Transform EmberTransForm
    {
        get
        {
            if (m_EmberUI != null)
                return m_EmberUI.EmberTransform;
            else
                return null;
        }
    }

    /// <summary>
    /// The ember button, in case you need to disable or modify something about it
    /// </summary>
    public UIButton EmberButton
    {
        get
        {
            // Unlike the other members, this has no null guard and throws if the prefab failed to
            // load.
            return m_EmberUI.EmberButton; 
        }
    }
   
    //-- Mono Behaviors -------------------------------------------

    /// <summary>
    /// Init
    /// </summary>
    protected virtual void Awake()
    {
        // The path is relative to a Resources folder. A wrong path leaves m_EmberUI null, and
        // every public method except EmberButton then does nothing.
        GameObject prefab = Resources.Load<GameObject>(m_BasePrefabPath);
        if (prefab != null)
        {
            GameObject prefabGameObject = Instantiate(prefab);
            if (prefabGameObject != null)
            {
                // The prefab is parented to this object at the local origin, so it follows the
                // controller's placement.
                prefabGameObject.transform.parent = transform;
                prefabGameObject.transform.localPosition = Vector3.zero;
                // The panel may sit on a child of the prefab root, not on the root itself.
                m_EmberUI = prefabGameObject.GetComponentInChildren<EmberUIPanel>();
            }
        }

        //if the prefab has been put in place...
        if (m_EmberUI != null)
        {
            //ok, we're ready to initialize it
            m_EmberUI.Initialize(m_IsTotalEmberCount ? EmberManager.Instance.CurrentEmbers : 0, m_ShowPanelAsset, m_HidePanelOnAwake, m_EnableEmberStore, m_PulseIconOnCollect, m_PulseIconOnCollectPulseNumber);
        }
        else
        {
            Debug.LogError("Could not initialize Ember UI!");
        }
    }


    //-- Public ---------------------------------------------------

    /// <summary>
    /// This will update the counter up to the total the manager currently has stored
    /// </summary>
    /// <param name="timeToFill"></param>
    public void UpdateEmberCounter(float timeToFill)
    {
        // This always counts toward the saved total and uses the inspector SFX setting.
        UpdateEmberCounter(EmberManager.Instance.CurrentEmbers, timeToFill, m_PlayEmberTallySFX);
    }

    /// <summary>
    /// Use this method when you want to count up to a specific amount.  If you want to just
    /// show the current total, call 'UpdateEmberCounter(float timeToFill)' above - that will
    /// always update the UI up to the current total the EmberManager has.
    /// </summary>
    /// <param name="totalEmbers"></param>
    /// <param name="timeToFill"></param>
    public void UpdateEmberCounter(int totalEmbers, float timeToFill, bool sfx=false)
    {
        if (m_EmberUI != null)
        {
            // The trailing 1 is passed through unchanged to UpdateEmberTotal.
            m_EmberUI.UpdateEmberTotal(totalEmbers, timeToFill, sfx, 1);
        }
    }

    /// <summary>
    /// Shows the ember panel
    /// </summary>
    /// <param name="onShown"></param>
    public void Show(Action onShown = null)
    {
        if (m_EmberUI != null)
            m_EmberUI.ShowPanel(onShown);
    }

    /// <summary>
    /// Hides the ember panel
    /// </summary>
    /// <param name="onHidden"></param>
    /// <param name="immediate"></param>
    public void Hide(Action onHidden = null, bool immediate = false)
    {
        if (m_EmberUI != null)
            m_EmberUI.HidePanel(onHidden, immediate);
    }

    public void ShowPlusButton(bool show)
    {
        if (m_EmberUI != null)
            m_EmberUI.ShowPlusButton(show);
    }
}
