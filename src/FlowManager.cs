using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opens and closes the views. The flow definition (Resources/Flow/FlowDefinition) names, for each
/// view key, the components of the view's scene and the view that each of its actions opens;
/// actions under "*" hold for every view. Popups open above the current view, which loses focus;
/// any other view replaces all open views. CLOSE, or an action that the definition sends to CLOSE,
/// closes the top view and hands its parameters to the view beneath, which gains focus; with no view
/// beneath (a dialog's handlers that close after the dialog has gone), CLOSE does nothing. A change of full screen goes through the loading screen
/// (the definition's LOADING_SCREEN): the old views go once it covers the screen, and it uncovers
/// the new view once that is open.
/// </summary>
public class FlowManager : MonoBehaviour
{
    public delegate void OnViewDisplayed(View view);

    #region Constants
    public const string CLOSE_ACTION = "CLOSE";
    private const string FLOW_DEFINITION_PATH = "Flow/FlowDefinition";
    private const string ANY_VIEW = "*";
    private const string LOADING_SCREEN_KEY = "LOADING_SCREEN";
    private const string VIEW_PREFAB_PATH = "Views/{0}/{1}";
    private const float POPUP_DEPTH = 10f;
    #endregion

    private class ViewDefinition
    {
        public string[] Components { get; set; }
        public bool Popup { get; set; }
        public Dictionary<string, string> Actions { get; set; } = new Dictionary<string, string>();
    }

    #region Member Variables
    private static FlowManager m_Instance;

    private Dictionary<string, ViewDefinition> m_Definitions;
    private readonly List<View> m_Views = new List<View>();
    private OnViewDisplayed m_OnDisplayed;
    private Dictionary<string, object> m_CloseParameters;
    private LoadingScreen m_LoadingScreen;
    private bool m_IsLoadingScreenShown;

    /// <summary>
    /// Called when the back button is pressed; views assign their own handler.
    /// </summary>
    public Action OnBackButtonPressed;
    #endregion

    #region Properties
    public static FlowManager Instance
    {
        get { return m_Instance; }
    }

    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    public View CurrentView
    {
        get { return m_Views.Count > 0 ? m_Views[m_Views.Count - 1] : null; }
    }

    /// <summary>
    /// Key of the view that was on top before the last action.
    /// </summary>
    public string LastActiveViewKey { get; private set; } = string.Empty;

    public string LastUsedActionKey { get; private set; } = string.Empty;

    /// <summary>
    /// True while a view is opening or closing.
    /// </summary>
    public bool IsBusy { get; private set; }
    #endregion

    #region Unity Methods
    private void Awake()
    {
        m_Instance = this;
        TextAsset definition = Resources.Load<TextAsset>(FLOW_DEFINITION_PATH);
        m_Definitions = JsonSerializer.Deserialize<Dictionary<string, ViewDefinition>>(definition.text);

        ViewDefinition loadingScreen;

        if (m_Definitions.TryGetValue(LOADING_SCREEN_KEY, out loadingScreen))
        {
            Type type = FindTypes(loadingScreen.Components)[0];
            m_LoadingScreen = (LoadingScreen)Instantiate(Resources.Load(string.Format(VIEW_PREFAB_PATH, LOADING_SCREEN_KEY, type.Name), type));
            m_LoadingScreen.name = LOADING_SCREEN_KEY;
            m_LoadingScreen.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        // The device's back button.
        if (Input.GetKeyDown(KeyCode.Escape) && OnBackButtonPressed != null)
        {
            OnBackButtonPressed();
        }
    }

    private void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }
    #endregion

    #region Public Methods
    public void TriggerAction(string actionKey, Dictionary<string, object> parameters = null, OnViewDisplayed onDisplayed = null, LoadSceneMode mode = LoadSceneMode.Additive)
    {
        parameters = parameters ?? new Dictionary<string, object>();
        View current = CurrentView;
        string currentKey = current != null ? current.Key : ANY_VIEW;
        string targetKey = actionKey == CLOSE_ACTION ? CLOSE_ACTION : FindTarget(currentKey, actionKey);

        if (targetKey == CLOSE_ACTION)
        {
            if (m_Views.Count > 1)
            {
                Debug.Log(string.Format("Flow: {0} --{1}-->", currentKey, actionKey));
                LastActiveViewKey = currentKey;
                LastUsedActionKey = actionKey;
                m_CloseParameters = parameters;
                IsBusy = true;
                current.Close();
            }

            return;
        }

        ViewDefinition target = null;
        List<Type> components = targetKey != null && m_Definitions.TryGetValue(targetKey, out target) ? FindTypes(target.Components) : null;

        if (components == null)
        {
            Debug.LogWarning(string.Format("Flow: {0} --{1}--> {2}: that view is not in the flow definition", currentKey, actionKey, targetKey ?? "no view"));
            return;
        }

        Debug.Log(string.Format("Flow: {0} --{1}--> {2}", currentKey, actionKey, targetKey));
        LastActiveViewKey = currentKey;
        LastUsedActionKey = actionKey;
        IsBusy = true;
        m_OnDisplayed = onDisplayed;

        if (target.Popup && current != null)
        {
            current.LoseFocus(parameters);
            OpenView(targetKey, components, parameters);
        }
        else if (m_LoadingScreen != null && current != null)
        {
            m_IsLoadingScreenShown = true;
            m_LoadingScreen.Show(parameters, delegate { ReplaceViews(targetKey, components, parameters); });
        }
        else
        {
            ReplaceViews(targetKey, components, parameters);
        }
    }

    /// <summary>
    /// Called by a view once its opening sequence is done.
    /// </summary>
    public void OnViewOpened(View view)
    {
        if (view != CurrentView)
        {
            return;
        }

        if (m_IsLoadingScreenShown)
        {
            m_IsLoadingScreenShown = false;
            m_LoadingScreen.Hide(delegate { IsBusy = false; });
        }
        else
        {
            IsBusy = false;
        }

        OnViewDisplayed onDisplayed = m_OnDisplayed;
        m_OnDisplayed = null;

        if (onDisplayed != null)
        {
            onDisplayed(view);
        }
    }

    /// <summary>
    /// Called by a view once its closing sequence is done: the view beneath gains focus.
    /// </summary>
    public void OnViewClosed(View view)
    {
        if (!m_Views.Remove(view))
        {
            return;
        }

        Destroy(view.gameObject);
        IsBusy = false;

        if (CurrentView != null)
        {
            CurrentView.GainFocus(m_CloseParameters ?? new Dictionary<string, object>());
        }

        m_CloseParameters = null;
    }
    #endregion

    #region Private Methods
    private void ReplaceViews(string key, List<Type> components, Dictionary<string, object> parameters)
    {
        List<View> replaced = new List<View>(m_Views);
        m_Views.Clear();

        foreach (View view in replaced)
        {
            // The replaced view still runs its closing sequence (a view saves what it holds there).
            view.Close();
            Destroy(view.gameObject);
        }

        OpenView(key, components, parameters);
    }

    private void OpenView(string key, List<Type> components, Dictionary<string, object> parameters)
    {
        View opened = LoadView(key, components);
        opened.Key = key;
        // A popup's scene lies in front of the views beneath it, so it is the first to take touches.
        opened.transform.position = Vector3.back * POPUP_DEPTH * m_Views.Count;
        m_Views.Add(opened);
        opened.OnViewLoaded(parameters);
    }

    private string FindTarget(string viewKey, string actionKey)
    {
        string target;
        ViewDefinition definition;

        if (m_Definitions.TryGetValue(viewKey, out definition) && definition.Actions.TryGetValue(actionKey, out target))
        {
            return target;
        }

        return m_Definitions[ANY_VIEW].Actions.TryGetValue(actionKey, out target) ? target : null;
    }

    private static List<Type> FindTypes(string[] names)
    {
        List<Type> types = new List<Type>();

        foreach (string name in names)
        {
            Type type = typeof(FlowManager).Assembly.GetType(name);

            if (type == null)
            {
                return null;
            }

            types.Add(type);
        }

        return types;
    }

    /// <summary>
    /// Loads the view's scene: its first component holds the view, the others sit beside it.
    /// </summary>
    private View LoadView(string key, List<Type> components)
    {
        UnityEngine.Object scene = Resources.Load(string.Format(VIEW_PREFAB_PATH, key, components[0].Name), components[0]);
        View view = (View)Instantiate(scene);
        // The view's object keeps the name its scene gives it; code compares it.
        view.name = scene.name;

        for (int i = 1; i < components.Count; i++)
        {
            Component part = (Component)Instantiate(Resources.Load(string.Format(VIEW_PREFAB_PATH, key, components[i].Name), components[i]));
            part.transform.SetParent(view.transform, false);
        }

        return view;
    }
    #endregion
}
