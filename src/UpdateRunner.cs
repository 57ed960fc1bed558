using System;
using UnityEngine;

/// <summary>
/// Calls UpdateCallback once a frame, for objects that are not components. The runner object is
/// made when the first callback is added.
/// </summary>
public class UpdateRunner : MonoBehaviour
{
    private static UpdateRunner s_Instance;
    private static Action s_UpdateCallback;

    public static event Action UpdateCallback
    {
        add
        {
            if (s_Instance == null)
            {
                GameObject owner = new GameObject(typeof(UpdateRunner).Name);
                DontDestroyOnLoad(owner);
                s_Instance = owner.AddComponent<UpdateRunner>();
            }

            s_UpdateCallback += value;
        }
        remove
        {
            s_UpdateCallback -= value;
        }
    }

    private void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
            s_UpdateCallback = null;
        }
    }

    private void Update()
    {
        if (s_UpdateCallback != null)
        {
            s_UpdateCallback();
        }
    }
}
