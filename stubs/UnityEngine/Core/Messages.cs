// Stand-in for Unity's script message dispatch (the engine is not rebuilt): methods found by name through reflection, any access level, base classes included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo[]> m_Candidates = new Dictionary<(Type, string), MethodInfo[]>();
        private static readonly Dictionary<(Type, string), MethodInfo> m_Parameterless = new Dictionary<(Type, string), MethodInfo>();

        // Every non-generic method with that name on the script classes, most derived first (engine bases excluded).
        private static MethodInfo[] Candidates(Type type, string name)
        {
            MethodInfo[] found;

            if (!m_Candidates.TryGetValue((type, name), out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();

                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Declared))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
                        {
                            list.Add(m);
                        }
                    }
                }

                found = list.ToArray();
                m_Candidates[(type, name)] = found;
            }

            return found;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        // A message method with no parameters (Awake, Update, ...), or null.
        internal static MethodInfo Find0(Type type, string name)
        {
            MethodInfo found;

            if (!m_Parameterless.TryGetValue((type, name), out found))
            {
                found = Array.Find(Candidates(type, name), m => m.GetParameters().Length == 0);
                m_Parameterless[(type, name)] = found;
            }

            return found;
        }

        // The method SendMessage would call with this value: one matching parameter first, then none.
        internal static MethodInfo Find(Type type, string name, object value)
        {
            MethodInfo[] candidates = Candidates(type, name);

            foreach (MethodInfo m in candidates)
            {
                ParameterInfo[] p = m.GetParameters();

                if (p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(p[0].ParameterType) != null : p[0].ParameterType.IsInstanceOfType(value)))
                {
                    return m;
                }
            }

            foreach (MethodInfo m in candidates)
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }

            return null;
        }

        // Calls the method; an exception is logged, and a returned IEnumerator runs as a coroutine (as for IEnumerator Start).
        internal static void Call(Object target, MethodInfo method, object value = null)
        {
            if (method == null)
            {
                return;
            }

            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
                object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
        }

        internal static void Call(Object target, string name)
        {
            Call(target, Find0(target.GetType(), name));
        }

        // SendMessage to every script on an active object; true when some script has the method.
        internal static bool Send(GameObject go, string name, object value)
        {
            if (go == null || go.m_Destroyed || !go.activeInHierarchy)
            {
                return false;
            }

            bool received = false;

            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    MethodInfo method = Find(mb.GetType(), name, value);

                    if (method != null)
                    {
                        received = true;
                        Call(mb, method, value);
                    }
                }
            }

            return received;
        }
    }
}
