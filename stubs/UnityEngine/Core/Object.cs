// Stand-in for Unity's Object (the engine is not rebuilt): identity, destroyed-equals-null, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }

    public class Object
    {
        private static int m_NextInstanceID;

        internal int m_InstanceID;
        internal string m_Name = "";
        internal bool m_Destroyed;
        // Part of a prefab asset (Resources): kept out of the scene, gets no messages, cannot be destroyed.
        internal bool m_IsAsset;

        public Object()
        {
            m_InstanceID = NextID();
        }

        internal static int NextID()
        {
            return --m_NextInstanceID;
        }

        public string name
        {
            get { return this is Component c ? (c.m_GameObject != null ? c.m_GameObject.m_Name : "") : m_Name; }
            set
            {
                if (this is Component c)
                {
                    if (c.m_GameObject != null)
                    {
                        c.m_GameObject.m_Name = value;
                    }
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            if (other is Object o)
            {
                return this == o;
            }

            return other == null && m_Destroyed;
        }

        public override int GetHashCode()
        {
            return m_InstanceID;
        }

        /// <summary>
        /// Only destroyed objects equal null in this stub. In Unity, an object with no engine
        /// counterpart, such as a component made with new, equals null too.
        /// </summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null;
            bool yNull = y is null;

            if (xNull && yNull)
            {
                return true;
            }

            if (yNull)
            {
                return x.m_Destroyed;
            }

            if (xNull)
            {
                return y.m_Destroyed;
            }

            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !(exists is null) && !exists.m_Destroyed;
        }

        // --- Instantiate ---

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
        }

        // --- Destroy ---

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Player.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            Player.DestroyNow(obj, allowDestroyingAssets);
        }

        // No scene is ever unloaded here, so every object stays.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // --- Find ---

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();

            foreach (Object o in Player.FindObjects(typeof(T)))
            {
                result.Add((T)o);
            }

            return result.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> all = Player.FindObjects(type);
            return all.Count > 0 ? all[0] : null;
        }
    }
}
