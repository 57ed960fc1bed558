// Stand-in for the company's data server (no network here): it serves the default data files that ship in Resources.
using System;

namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// Hands out the data files by key. The file at hand is returned at once; the server's copy
    /// then arrives through the callback. Here the server's copy is the shipped default file.
    /// </summary>
    public class DataServerClient
    {
        private static DataServerClient s_Instance;

        public static DataServerClient Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new DataServerClient();
                }

                return s_Instance;
            }
        }

        public JSONFile GetJSONFileForKey(string key, Action<DataServerRequest> onReceived)
        {
            JSONFile file = UnityEngine.ScriptableObject.CreateInstance<JSONFile>();
            file.name = key;
            file.Initialize(JSONFile.DefaultPathWithKey(key, true));

            if (onReceived != null)
            {
                UnityEngine.TextAsset served = UnityEngine.Resources.Load<UnityEngine.TextAsset>(JSONFile.DefaultPathWithKey(key, true));
                onReceived(new DataServerRequest(served != null ? served.text : null, served == null));
            }

            return file;
        }
    }
}
