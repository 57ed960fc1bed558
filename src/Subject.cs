/*
 * Wraps a BaseSubject so a MonoBehaviour can act as an ISubject. RegisterObserver,
 * UnregisterObserver and NotifyObservers each forward to it, and OnDestroy drops it.
 */
using System.Collections;
using UnityEngine;
using TelraTia.Extensions;

/// <summary>
/// Component that keeps observers and forwards an args object to each of them in NotifyObservers.
/// </summary>
public class Subject : MonoBehaviour, ISubject
{
    private BaseSubject m_BaseSubject;

    private BaseSubject BaseSubject
    {
        get
        {
            // The BaseSubject is created on first use, so calls made before Awake still work. It
            // is created again if something uses it after OnDestroy has cleared it.
            if (m_BaseSubject == null)
            {
                m_BaseSubject = new BaseSubject(this);
            }

            return m_BaseSubject;
        }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
        m_BaseSubject = null;
    }

    /// <summary>
    /// Runs the coroutine on this component through the extension method, passing stopWhenDisabled
    /// through unchanged.
    /// </summary>
    protected StoppableCoroutine StartStoppableCoroutine(IEnumerator routine, bool stopWhenDisabled = false)
    {
        return MonoBehaviourExtensions.StartStoppableCoroutine(this, routine, stopWhenDisabled);
    }

    public void RegisterObserver(IObserver aObserver)
    {
        BaseSubject.RegisterObserver(aObserver);
    }

    public void UnregisterObserver(IObserver aObserver)
    {
        BaseSubject.UnregisterObserver(aObserver);
    }

    public void NotifyObservers(object args = null)
    {
        BaseSubject.NotifyObservers(args);
    }
}
