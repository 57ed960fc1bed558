using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Whether the internet can be reached, from the device's network state; the registered callbacks
/// hear each change.
/// </summary>
public class LandanoInternetReachability : SingletonComponent<LandanoInternetReachability>
{

    private readonly List<Action<bool>> m_Callbacks = new List<Action<bool>>();
    private bool m_WasReachable;

    public bool IsInternetReachable
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public void RegisterCallback(Action<bool> callback)
    {
        if (callback != null && !m_Callbacks.Contains(callback))
        {
            m_Callbacks.Add(callback);
        }
    }

    public void UnRegisterCallback(Action<bool> callback)
    {
        m_Callbacks.Remove(callback);
    }

    protected override void Awake()
    {
        base.Awake();

        m_WasReachable = IsInternetReachable;
    }

    private void Update()
    {
        bool isReachable = IsInternetReachable;

        if (isReachable != m_WasReachable)
        {
            m_WasReachable = isReachable;

            // A copy, since a callback may register or unregister callbacks.
            foreach (Action<bool> callback in m_Callbacks.ToArray())
            {
                callback(isReachable);
            }
        }
    }
}
