using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen that covers the change from one view to the next. Show starts the show sequence,
/// which ends in OnShown; Hide starts the hiding sequence, which ends in OnHidden. Subclasses put
/// their animations in between.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
    protected Dictionary<string, object> m_FlowParameters;

    private Action m_OnShown;
    private Action m_OnHidden;

    public void Show(Dictionary<string, object> flowParameters, Action onShown)
    {
        m_FlowParameters = flowParameters;
        m_OnShown = onShown;
        gameObject.SetActive(true);
        StartShowSequence();
    }

    public void Hide(Action onHidden)
    {
        m_OnHidden = onHidden;
        OnHidingSequenceStarted();
    }

    protected virtual void StartShowSequence()
    {
        OnShowSequenceStarted();
    }

    protected virtual void OnShowSequenceStarted()
    {
        OnShown();
    }

    protected virtual void OnHidingSequenceStarted()
    {
        OnHidden();
    }

    /// <summary>
    /// Ends the show sequence: the screen is covered.
    /// </summary>
    protected void OnShown()
    {
        Action onShown = m_OnShown;
        m_OnShown = null;

        if (onShown != null)
        {
            onShown();
        }
    }

    /// <summary>
    /// Ends the hiding sequence: the screen is uncovered and the loading screen goes away.
    /// </summary>
    protected void OnHidden()
    {
        Action onHidden = m_OnHidden;
        m_OnHidden = null;
        gameObject.SetActive(false);

        if (onHidden != null)
        {
            onHidden();
        }
    }
}
