using System;
using System.Collections.Generic;

namespace TelraTia.Patterns.Pooling.Generic
{
    /// <summary>
    /// A pool of reusable objects: Get hands out a released object, or a new one from the factory.
    /// </summary>
    public class Pool<T> where T : class
    {
        private readonly Func<T> m_Factory;
        private readonly Action<T> m_OnCreated;
        private readonly Action<T> m_OnGet;
        private readonly Action<T> m_OnRelease;
        private readonly Stack<T> m_Released = new Stack<T>();

        /// <summary>
        /// onCreated runs once for each object the factory makes, onGet each time one is handed out,
        /// onRelease each time one comes back; any of them may be null.
        /// </summary>
        public Pool(Func<T> factory, Action<T> onCreated, Action<T> onGet, Action<T> onRelease)
        {
            m_Factory = factory;
            m_OnCreated = onCreated;
            m_OnGet = onGet;
            m_OnRelease = onRelease;
        }

        /// <summary>
        /// A released object, or a new one; null when the factory makes none. Released objects
        /// that were destroyed meanwhile are dropped.
        /// </summary>
        public T Get()
        {
            T item = null;
            while (item == null && m_Released.Count > 0)
            {
                item = m_Released.Pop();
                if (IsDestroyed(item))
                {
                    item = null;
                }
            }

            if (item == null)
            {
                item = Create();
            }

            if (item != null && m_OnGet != null)
            {
                m_OnGet(item);
            }

            return item;
        }

        public void Release(T item)
        {
            if (item == null || m_Released.Contains(item))
            {
                return;
            }

            if (m_OnRelease != null)
            {
                m_OnRelease(item);
            }

            m_Released.Push(item);
        }

        private static bool IsDestroyed(T item)
        {
            UnityEngine.Object engineObject = item as UnityEngine.Object;
            return !ReferenceEquals(engineObject, null) && engineObject == null;
        }

        private T Create()
        {
            T item = m_Factory();

            if (item != null && m_OnCreated != null)
            {
                m_OnCreated(item);
            }

            return item;
        }
    }
}
