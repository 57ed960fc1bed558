using System;

namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// Hands out the data files by key. The file at hand is returned at once; the server's copy
    /// then arrives through the callback.
    /// </summary>
    public class DataServerClient
    {
        private static DataServerClient m_Instance;

        public static DataServerClient Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new DataServerClient();
                }

                return m_Instance;
            }
        }

        public JSONFile GetJSONFileForKey(string key, Action<DataServerRequest> onReceived)
        {
            JSONFile file = UnityEngine.ScriptableObject.CreateInstance<JSONFile>();
            file.name = key;
            file.Initialize(JSONFile.DefaultPathWithKey(key, true));

            if (onReceived != null)
            {
                string served = DataServer.Fetch(JSONFile.DefaultPathWithKey(key, true));
                onReceived(new DataServerRequest(served, served == null));
            }

            return file;
        }
    }
}
