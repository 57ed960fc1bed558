using System.Collections.Generic;

/// <summary>
/// Plain subject: keeps observers and notifies them in the name of its owner.
/// </summary>
[System.Serializable]
public class BaseSubject : ISubject
{
    private readonly List<IObserver> m_Observers = new List<IObserver>();
    private readonly ISubject m_Owner;

    public BaseSubject()
    {
    }

    public BaseSubject(ISubject owner)
    {
        m_Owner = owner;
    }

    public void RegisterObserver(IObserver aObserver)
    {
        if (aObserver != null && !m_Observers.Contains(aObserver))
        {
            m_Observers.Add(aObserver);
        }
    }

    public void UnregisterObserver(IObserver aObserver)
    {
        m_Observers.Remove(aObserver);
    }

    public void NotifyObservers(object args = null)
    {
        // A copy, so observers may unregister while being notified.
        foreach (IObserver observer in m_Observers.ToArray())
        {
            observer.OnNotify(m_Owner ?? this, args);
        }
    }
}
