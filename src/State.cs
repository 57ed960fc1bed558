/*
 * Serves as an abstract base for a state that tracks a running flag, a done flag, a context and
 * the id of the next state. OnBegin raises the begin callback and then resets the flags, and OnEnd
 * raises a done callback only once.
 */
using UnityEngine;

public abstract class State : SubjectObserver {
    public System.Action<State> m_OnStateBegin;

    public bool IsDone {
        get {
            return m_IsDone;
        }
        set {
            m_IsDone = value;
        }
    }

    public string StateId {
        get {
            return m_StateId;
        }

        set {
            m_StateId = value;
        }
    }

    public virtual Context CurrentContext {
        get {
            return m_CurrentContext;
        }

        set {
            m_CurrentContext = value;
        }
    }

    public string NextStateID {
        get {
            return m_NextStateID;
        }

        set {
            m_NextStateID = value;
        }
    }

    public System.Action OnStateDone {
        get;
        set;
    }

    protected bool m_IsRunning;
    protected bool m_IsDone;
    protected Context m_CurrentContext;
    protected string m_NextStateID;

    private string m_StateId;

    public virtual void AssignContext(Context context) {
        m_CurrentContext = context;
    }

    /// <summary>
    /// The begin callback runs before the flags are reset, so a listener that reads IsDone still
    /// sees the value left over from the previous run.
    /// </summary>
    public virtual void OnBegin() {
        if(m_OnStateBegin != null) {
            m_OnStateBegin(this);
        }

        m_IsRunning = true;
        m_IsDone = false;
    }

    public virtual void OnEnd() {
        m_IsRunning = false;

        // OnStateDone is nulled after it is invoked, so a callback that is assigned once fires at
        // most once. IsDone is left unchanged.
        if(OnStateDone != null) {
            OnStateDone();
            OnStateDone = null;
        }
    }

    /// <summary>
    /// This is an empty per-frame hook for subclasses to override.
    /// </summary>
    public virtual void UpdateState() {
        
    }

    public virtual void LateUpdateState() {

    }

    /// <summary>
    /// This returns the same field as NextStateID unless a subclass overrides it.
    /// </summary>
    public virtual string GetNextStateId() {
        return m_NextStateID;
    }
}
