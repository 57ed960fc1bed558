using System;
using UnityEngine;

/// <summary>
/// Calls UpdateCallback once a frame, for objects that are not components. The runner object is
/// made when the first callback is added.
/// </summary>
public class UpdateRunner : MonoBehaviour
{
    private static UpdateRunner m_Instance;
    private static Action m_UpdateCallback;

    public static event Action UpdateCallback
    {
        add
        {
            if (m_Instance == null)
            {
                GameObject owner = new GameObject(typeof(UpdateRunner).Name);
                DontDestroyOnLoad(owner);
                m_Instance = owner.AddComponent<UpdateRunner>();
            }

            m_UpdateCallback += value;
        }
        remove
        {
            m_UpdateCallback -= value;
        }
    }

    private void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
            m_UpdateCallback = null;
        }
    }

    private void Update()
    {
        if (m_UpdateCallback != null)
        {
            m_UpdateCallback();
        }
    }
}
