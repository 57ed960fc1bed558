using UnityEngine;

/// <summary>
/// Base of the manager components that exist once. Instance returns the live one, creating it on
/// an object of its own that survives scene changes when there is none.
/// </summary>
public class SingletonComponent<T> : MonoBehaviour where T : SingletonComponent<T>
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();

                if (s_Instance == null)
                {
                    GameObject owner = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(owner);
                    s_Instance = owner.AddComponent<T>();
                }
            }

            return s_Instance;
        }
    }

    public static bool IsInstanceNull
    {
        get { return s_Instance == null; }
    }

    protected virtual void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = (T)this;
        }
    }

    protected virtual void OnDestroy()
    {
        if (s_Instance == this)
        {
            s_Instance = null;
        }
    }
}
