/*
 * Gives a SubjectObserver a fairy guide context. The context is either assigned in the inspector
 * or, when none is assigned, loaded from Resources during Initialize and spawned as a child at
 * this object's origin. Both accessors dereference that context, so when nothing was assigned they
 * need Initialize to have run. CurrentFairyPosition falls back to the world origin when the
 * context holds no fairy.
 */
using UnityEngine;

public class FairyGuideBehaviour : SubjectObserver
{
    #region Constants
    private const string FAIRY_CONTEXT_PATH = "Prefabs/FairyGuide/FairyGuideContext";
    #endregion Constants

    #region Serialized Data
    [SerializeField]
    protected FairyGuideContext m_FairyGuide;
    #endregion Serialized Data

    #region publically accessible data
    /// <summary>
    /// Gets the current fairy position.
    /// </summary>
    /// <value>The current fairy position.</value>
    public Vector3 CurrentFairyPosition
    { 
        get
        {
            return (m_FairyGuide.FairyGuide != null) ? 
                m_FairyGuide.FairyGuide.transform.position :
                Vector3.zero;
        }
    }

    public FairyGuide FairyGuide
    {
        get { return m_FairyGuide.FairyGuide; }
    }

    #endregion publically accessible data

    #region SubjectObserver virtual functions
    /// <summary>
    /// Initialize this instance. Sets up Fairy Prefab
    /// </summary>
    public virtual void Initialize()
    {
        if (m_FairyGuide == null)
        {
            // create fairy prefab
            FairyGuideContext result = Resources.Load<FairyGuideContext>(FAIRY_CONTEXT_PATH);
            m_FairyGuide = GameObject.Instantiate(result);
            m_FairyGuide.transform.parent = transform;
            m_FairyGuide.transform.localPosition = Vector3.zero;
        }

        // Subjects are registered whether the context was assigned or created.
        RegisterSubjectsList();
    }
    #endregion SubjectObserver virtual functions
}
