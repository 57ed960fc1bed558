// Stand-in for the Swrve SDK's remote configuration (no network here): the SDK never initialises and holds no user resources, so the game keeps its local configuration.
using System;
using System.Collections.Generic;
using SwrveUnity;

public class SwrveComponent
{
    private static SwrveComponent m_Instance;

    private readonly SwrveSDK m_SDK = new SwrveSDK();

    /// <summary>
    /// Raised when the SDK has initialised and its remote resources are available; never here.
    /// </summary>
    public static event Action m_OnSwrveInitialized;

    public static SwrveComponent Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new SwrveComponent();
            }

            return m_Instance;
        }
    }

    public SwrveSDK SDK
    {
        get { return m_SDK; }
    }
}

namespace SwrveUnity
{
    public class SwrveSDK
    {
        private readonly SwrveResourceManager m_ResourceManager = new SwrveResourceManager();

        public bool Initialised
        {
            get { return false; }
        }

        public SwrveResourceManager ResourceManager
        {
            get { return m_ResourceManager; }
        }
    }

    /// <summary>
    /// The user's remote resources: resource id to attribute name to value. None are downloaded here.
    /// </summary>
    public class SwrveResourceManager
    {
        public Dictionary<string, Dictionary<string, string>> UserResources
        {
            get { return null; }
        }

        /// <summary>
        /// The attribute of the remote resource; with no resources here, always defaultValue.
        /// </summary>
        public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
        {
            return defaultValue;
        }
    }
}
