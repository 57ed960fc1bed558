using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game-wide event bus: listeners register for a GameEvent and Fire calls their handler, the
/// listener's method named after the event.
/// </summary>
public static class GameEvents
{
    private const BindingFlags HANDLER_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private static readonly Type[] HANDLER_PARAMETERS = new Type[] { typeof(object), typeof(object[]) };

    private static readonly Dictionary<GameEvent, List<KeyValuePair<object, MethodInfo>>> m_Listeners = new Dictionary<GameEvent, List<KeyValuePair<object, MethodInfo>>>();

    /// <summary>
    /// Registers listener for gameEvent; registering twice has no further effect. A listener
    /// without a handler method is refused with an error.
    /// </summary>
    public static void Register(GameEvent gameEvent, object listener)
    {
        MethodInfo handler = FindHandler(listener.GetType(), gameEvent.ToString());
        if (handler == null)
        {
            Debug.LogError("GameEvents: " + listener.GetType().Name + " has no " + gameEvent + "(object, params object[]) handler");
            return;
        }

        List<KeyValuePair<object, MethodInfo>> listeners;
        if (!m_Listeners.TryGetValue(gameEvent, out listeners))
        {
            listeners = new List<KeyValuePair<object, MethodInfo>>();
            m_Listeners.Add(gameEvent, listeners);
        }

        if (listeners.FindIndex(entry => ReferenceEquals(entry.Key, listener)) < 0)
        {
            listeners.Add(new KeyValuePair<object, MethodInfo>(listener, handler));
        }
    }

    public static void Unregister(GameEvent gameEvent, object listener)
    {
        List<KeyValuePair<object, MethodInfo>> listeners;
        if (m_Listeners.TryGetValue(gameEvent, out listeners))
        {
            listeners.RemoveAll(entry => ReferenceEquals(entry.Key, listener));
        }
    }

    /// <summary>
    /// Calls every listener's handler with sender and args, in registration order. Listeners that
    /// register or unregister meanwhile take effect from the next Fire; destroyed components are
    /// skipped.
    /// </summary>
    public static void Fire(GameEvent gameEvent, object sender, params object[] args)
    {
        List<KeyValuePair<object, MethodInfo>> listeners;
        if (!m_Listeners.TryGetValue(gameEvent, out listeners))
        {
            return;
        }

        foreach (KeyValuePair<object, MethodInfo> entry in listeners.ToArray())
        {
            UnityEngine.Object component = entry.Key as UnityEngine.Object;
            if (!ReferenceEquals(component, null) && component == null)
            {
                continue;
            }

            try
            {
                entry.Value.Invoke(entry.Key, new object[] { sender, args ?? new object[0] });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    private static MethodInfo FindHandler(Type type, string name)
    {
        for (Type current = type; current != null; current = current.BaseType)
        {
            MethodInfo method = current.GetMethod(name, HANDLER_FLAGS | BindingFlags.DeclaredOnly, null, HANDLER_PARAMETERS, null);
            if (method != null)
            {
                return method;
            }
        }

        return null;
    }
}
