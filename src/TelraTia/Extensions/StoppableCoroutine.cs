using System.Collections;
using UnityEngine;

namespace TelraTia.Extensions
{
    /// <summary>
    /// A coroutine that can be stopped from outside: after Stop the routine is not resumed again.
    /// </summary>
    public class StoppableCoroutine : IEnumerator
    {
        private readonly IEnumerator m_Routine;
        private readonly bool m_StopWhenOwnerDisabled;
        private readonly MonoBehaviour m_Owner;
        private bool m_IsStopped;

        public StoppableCoroutine(MonoBehaviour owner, IEnumerator routine, bool stopWhenOwnerDisabled)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_StopWhenOwnerDisabled = stopWhenOwnerDisabled;
        }

        public bool IsRunning { get; private set; } = true;

        public object Current
        {
            get { return m_Routine.Current; }
        }

        public void Stop()
        {
            m_IsStopped = true;
        }

        public bool MoveNext()
        {
            IsRunning = !m_IsStopped && !(m_StopWhenOwnerDisabled && !m_Owner.isActiveAndEnabled) && m_Routine.MoveNext();
            return IsRunning;
        }

        public void Reset()
        {
            m_Routine.Reset();
        }
    }

    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Starts routine on behaviour; with stopWhenDisabled it ends once the behaviour is disabled.
        /// </summary>
        public static StoppableCoroutine StartStoppableCoroutine(this MonoBehaviour behaviour, IEnumerator routine, bool stopWhenDisabled = false)
        {
            StoppableCoroutine coroutine = new StoppableCoroutine(behaviour, routine, stopWhenDisabled);
            behaviour.StartCoroutine(coroutine);
            return coroutine;
        }
    }
}
