// Stand-in for Unity's Animator (the engine is not rebuilt): parameters are stored and readable, Play/CrossFade set the current state; no controller runs.
using System.Collections.Immutable;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController()
        {
        }

        public AnimationClip[] animationClips { get { return new AnimationClip[0]; } }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        private int m_FullPath;
        private int m_Name;
        private int m_Tag;
        private float m_NormalizedTime;
        private float m_Length;
        private float m_Speed;

        internal AnimatorStateInfo(int fullPath, int shortName, float normalizedTime, float length, float speed)
        {
            m_FullPath = fullPath;
            m_Name = shortName;
            m_Tag = 0;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
            m_Speed = speed;
        }

        public int fullPathHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_Name; } }
        public int nameHash { get { return m_FullPath; } }
        public int tagHash { get { return m_Tag; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get { return false; } }

        // A name matches the state's short name or its full path ("Base Layer.Name").
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }

        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == m_Tag;
        }
    }

    public struct AnimatorTransitionInfo
    {
        private int m_FullPath;
        private int m_Name;
        private float m_NormalizedTime;
        private float m_Duration;

        internal AnimatorTransitionInfo(int fullPath, int name, float normalizedTime, float duration)
        {
            m_FullPath = fullPath;
            m_Name = name;
            m_NormalizedTime = normalizedTime;
            m_Duration = duration;
        }

        public int fullPathHash { get { return m_FullPath; } }
        public int nameHash { get { return m_Name; } }
        public int userNameHash { get { return 0; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float duration { get { return m_Duration; } }
        public bool anyState { get { return false; } }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }

        public bool IsUserName(string name)
        {
            return Animator.StringToHash(name) == userNameHash;
        }
    }

    public class Animator : Behaviour
    {
        // A state without a motion lasts one second, as in Unity.
        private const float StateLength = 1f;

        private struct LayerState
        {
            public int FullPath;
            public int ShortName;
            public float Start;
            public float TransitionStart;
            public float TransitionEnd;
        }

        // Immutable, so a MemberwiseClone made by Instantiate never shares later writes.
        private ImmutableDictionary<int, float> m_Floats = ImmutableDictionary<int, float>.Empty;
        private ImmutableDictionary<int, int> m_Ints = ImmutableDictionary<int, int>.Empty;
        private ImmutableDictionary<int, bool> m_Bools = ImmutableDictionary<int, bool>.Empty;
        private ImmutableDictionary<int, LayerState> m_Layers = ImmutableDictionary<int, LayerState>.Empty;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public int layerCount { get { return 1; } }
        public bool isInitialized { get { return true; } }

        // Unity hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public void SetFloat(int id, float value) { m_Floats = m_Floats.SetItem(id, value); }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { m_Ints = m_Ints.SetItem(id, value); }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }

        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { m_Bools = m_Bools.SetItem(id, value); }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }

        // Triggers are bools that stay set until reset (no controller transition consumes them).
        public void SetTrigger(string name) { SetBool(StringToHash(name), true); }
        public void SetTrigger(int id) { SetBool(id, true); }
        public void ResetTrigger(string name) { SetBool(StringToHash(name), false); }
        public void ResetTrigger(int id) { SetBool(id, false); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(layer, StringToHash("Base Layer." + stateName), StringToHash(stateName), normalizedTime, 0f);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(layer, stateNameHash, stateNameHash, normalizedTime, 0f);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Enter(layer, StringToHash("Base Layer." + stateName), StringToHash(stateName), normalizedTimeOffset, normalizedTransitionDuration);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            Enter(layer, stateHashName, stateHashName, normalizedTimeOffset, normalizedTransitionDuration);
        }

        public void Rebind()
        {
            m_Layers = ImmutableDictionary<int, LayerState>.Empty;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState state = Layer(layerIndex);
            float normalized = (Time.time - state.Start) * speed / StateLength;
            return new AnimatorStateInfo(state.FullPath, state.ShortName, normalized, StateLength, speed);
        }

        // The state entered by the last Play/CrossFade is the current one at once; a cross-fade is
        // "in transition" for its duration.
        public bool IsInTransition(int layerIndex)
        {
            return Time.time < Layer(layerIndex).TransitionEnd;
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            LayerState state = Layer(layerIndex);
            if (Time.time >= state.TransitionEnd) return new AnimatorTransitionInfo();
            float duration = state.TransitionEnd - state.TransitionStart;
            return new AnimatorTransitionInfo(state.FullPath, state.ShortName, (Time.time - state.TransitionStart) / duration, duration);
        }

        // No controller, so no state machine behaviours.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return new T[0];
        }

        private LayerState Layer(int layerIndex)
        {
            LayerState state;
            return m_Layers.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out state) ? state : new LayerState { FullPath = StringToHash("Base Layer."), Start = 0f, TransitionEnd = float.NegativeInfinity };
        }

        private void Enter(int layer, int fullPath, int shortName, float normalizedTime, float normalizedTransition)
        {
            float now = Time.time;
            float offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength / (speed != 0f ? speed : 1f);
            LayerState state = new LayerState
            {
                FullPath = fullPath,
                ShortName = shortName,
                Start = now - offset,
                TransitionStart = now,
                TransitionEnd = normalizedTransition > 0f ? now + normalizedTransition * StateLength : float.NegativeInfinity,
            };
            m_Layers = m_Layers.SetItem(layer < 0 ? 0 : layer, state);
        }
    }
}
