using UnityEngine;

/// <summary>
/// Base of the manager components that exist once. Instance returns the live one, creating it on
/// an object of its own that survives scene changes when there is none.
/// </summary>
public class SingletonComponent<T> : MonoBehaviour where T : SingletonComponent<T>
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<T>();

                if (m_Instance == null)
                {
                    GameObject owner = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(owner);
                    m_Instance = owner.AddComponent<T>();
                }
            }

            return m_Instance;
        }
    }

    public static bool IsInstanceNull
    {
        get { return m_Instance == null; }
    }

    protected virtual void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = (T)this;
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }
}
