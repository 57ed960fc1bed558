// Stand-in for Unity's coroutine yield types and async operations (the engine is not rebuilt); the player loop resumes them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Done;

        // What the routine waits for before its next step.
        internal WaitKind m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal object m_WaitTarget;

        internal Coroutine()
        {
        }
    }

    internal enum WaitKind
    {
        NextFrame,
        ScaledTime,
        EndOfFrame,
        Routine,
        Operation
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Completes at the start of the frame numbered m_DoneFrame.
    public class AsyncOperation : YieldInstruction
    {
        internal int m_DoneFrame;
        private bool m_Done;

        internal AsyncOperation()
        {
            m_DoneFrame = Time.frameCount + 1;
            StandIn.Player.AddOperation(this);
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        internal void Complete()
        {
            m_Done = true;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        internal ResourceRequest()
        {
        }

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
