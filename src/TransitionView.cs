using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A view that opens through a screen transition: a transition controller, set up in
/// InitializeTransitionController, moves the cameras from the screenshot of the view left behind
/// (parameter LOADING_SCREEN_SHOT) to this one, and the view's opening ends when it is done.
/// Touches, off while a view is left, come back on once the view is open.
/// </summary>
public class TransitionView : View
{
    private const string SCREENSHOT_PARAMETER = "LOADING_SCREEN_SHOT";

    [SerializeField] protected CameraScreenshot m_Screenshot;
    [SerializeField] protected List<UIPanel> m_UIPanels = new List<UIPanel>();

    protected BaseTransitionController m_TransitionController;

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        if (m_TransitionController != null && parameters != null && parameters.ContainsKey(SCREENSHOT_PARAMETER))
        {
            m_TransitionController.SetTexture(parameters[SCREENSHOT_PARAMETER] as Texture);
        }

        base.OnViewLoaded(parameters);
    }

    /// <summary>
    /// Shows or hides the view's UI panels; the More Apps button is hidden unless isMoreAppsVisible.
    /// </summary>
    public void DisplayUI(bool isVisible, bool isMoreAppsVisible = true, bool isImmediate = false)
    {
        foreach (UIPanel panel in m_UIPanels)
        {
            if (panel == null)
            {
                continue;
            }

            if (isVisible)
            {
                panel.Show(true, !isImmediate);
            }
            else
            {
                panel.Hide(true, !isImmediate);
            }
        }

        if (!isMoreAppsVisible && !MoreAppsManager.IsInstanceNull)
        {
            if (isImmediate)
            {
                MoreAppsManager.Instance.HideMoreAppsButtonImmediately(true);
            }
            else
            {
                MoreAppsManager.Instance.HideMoreAppsButton();
            }
        }
    }

    protected void HideUiImmediate()
    {
        DisplayUI(false, false, true);
    }

    /// <summary>
    /// Loads the transition controller prefab; the view opens through it.
    /// </summary>
    protected virtual void InitializeTransitionController(string controllerPrefabPath, BaseTransitionController.eTransitionDirection direction)
    {
        GameObject prefab = Resources.Load<GameObject>(controllerPrefabPath);
        BaseTransitionController controller = prefab != null ? prefab.GetComponent<BaseTransitionController>() : null;

        if (controller != null)
        {
            m_TransitionController = Instantiate(controller, transform);
            m_TransitionController.Initialize(direction, OnTransitionMoveToTarget, OnTransitionComplete);
        }
    }

    protected override void StartOpeningSequence()
    {
        if (m_TransitionController != null)
        {
            m_TransitionController.SceneIsLoaded = true;
            m_TransitionController.StartTransition();
        }
        else
        {
            OpenView();
        }
    }

    /// <summary>
    /// Called when the transition starts moving toward this view.
    /// </summary>
    protected virtual void OnTransitionMoveToTarget()
    {
    }

    protected virtual void OnTransitionComplete()
    {
        if (m_TransitionController != null)
        {
            Destroy(m_TransitionController.gameObject);
            m_TransitionController = null;
        }

        OpenView();
    }

    /// <summary>
    /// Takes a screenshot of the screen for the next view, then calls OnScreenshotTaken.
    /// </summary>
    protected void TakeScreenshot()
    {
        if (m_Screenshot != null)
        {
            m_Screenshot.TakeScreenshot(OnScreenshotTaken);
        }
        else
        {
            OnScreenshotTaken(null);
        }
    }

    protected virtual void OnScreenshotTaken(Texture texture)
    {
    }

    private void OpenView()
    {
        TouchManager.Instance.IsHandlingTouches = true;
        base.StartOpeningSequence();
    }
}
