using System.Collections;
using System.Collections.Generic;
using TelraTia.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen and popup that FlowManager opens. FlowManager calls OnViewLoaded; the
/// opening sequence starts on the next frame and ends in OnViewOpened. Closing starts with StartClosingSequence and ends in
/// OnViewClosed, after which FlowManager removes the view. Observers are told of each state, and
/// the view's ViewComponents hear its loading and focus gain.
/// </summary>
public class View : SubjectObserver
{
    public enum eStateId
    {
        LOADED,
        OPENING,
        OPENED,
        FOCUS_LOST,
        CLOSING,
        CLOSED
    }

    public string Key { get; set; }

    public eStateId State { get; protected set; }

    public virtual void OnViewLoaded(Dictionary<string, object> parameters)
    {
        SetState(eStateId.LOADED);

        foreach (ViewComponent component in GetComponentsInChildren<ViewComponent>(true))
        {
            component.OnViewLoaded(parameters);
        }

        StartCoroutine(OpenOnNextFrame());
    }

    private IEnumerator OpenOnNextFrame()
    {
        yield return null;
        StartOpeningSequence();
    }

    protected virtual void StartOpeningSequence()
    {
        SetState(eStateId.OPENING);
        OnViewOpened();
    }

    protected virtual void OnViewOpened()
    {
        SetState(eStateId.OPENED);

        if (!FlowManager.IsInstanceNull)
        {
            FlowManager.Instance.OnViewOpened(this);
        }
    }

    public virtual void LoseFocus(Dictionary<string, object> parameters)
    {
        SetState(eStateId.FOCUS_LOST);
        OnFocusLost();
    }

    protected virtual void OnFocusLost()
    {
    }

    public virtual void GainFocus(Dictionary<string, object> parameters)
    {
        StartFocusGainingSequence();
    }

    protected virtual void StartFocusGainingSequence()
    {
        SetState(eStateId.OPENED);
        OnFocusGain();

        foreach (ViewComponent component in GetComponentsInChildren<ViewComponent>(true))
        {
            component.OnFocusGain();
        }
    }

    protected virtual void OnFocusGain()
    {
    }

    /// <summary>
    /// Called by FlowManager to close the view.
    /// </summary>
    public void Close()
    {
        SetState(eStateId.CLOSING);
        StartClosingSequence();
    }

    protected virtual void StartClosingSequence()
    {
        OnViewClosed();
    }

    protected virtual void OnViewClosed()
    {
        SetState(eStateId.CLOSED);

        if (!FlowManager.IsInstanceNull)
        {
            FlowManager.Instance.OnViewClosed(this);
        }
    }

    private void SetState(eStateId state)
    {
        State = state;
        NotifyObservers(state);
    }
}
