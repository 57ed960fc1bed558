// Stand-in for Unity's MonoBehaviour and ScriptableObject (the engine is not rebuilt): coroutines, script lifecycle state.
using System;
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state kept by the player loop.
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Player.StopCoroutines(this, c => ReferenceEquals(c, routine));
        }

        public void StopAllCoroutines()
        {
            Player.StopCoroutines(this, c => true);
        }
    }

    public class ScriptableObject : Object
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;

        public ScriptableObject()
        {
            Player.Register(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Instance of " + type + " couldn't be created.");
                return null;
            }

            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Player.WakeScriptableObject(so);
            return so;
        }
    }
}
