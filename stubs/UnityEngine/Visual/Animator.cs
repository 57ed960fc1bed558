// Stand-in for Unity's Animator (the engine is not rebuilt): no controller runs, so parameters are not kept and each layer stays in its entry state, never in a transition.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // The entry state, which has no tag.
    public struct AnimatorStateInfo
    {
        public bool IsTag(string tag)
        {
            return Animator.StringToHash(tag) == 0;
        }
    }

    public struct AnimatorTransitionInfo
    {
        public int userNameHash { get { return 0; } }

        public bool IsUserName(string name)
        {
            return Animator.StringToHash(name) == userNameHash;
        }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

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

        public void SetFloat(int id, float value) { }

        public void SetInteger(int id, int value) { }

        public void SetBool(string name, bool value) { }
        public void SetBool(int id, bool value) { }

        public void SetTrigger(int id) { }
        public void ResetTrigger(int id) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            return new AnimatorTransitionInfo();
        }

        // No controller, so no state machine behaviours.
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return null;
        }
    }
}
