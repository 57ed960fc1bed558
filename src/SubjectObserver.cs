using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component that is both a subject and an observer. It registers itself with the subjects of
/// m_Subjects in RegisterSubjectsList.
/// </summary>
public class SubjectObserver : Subject, IObserver
{
    [SerializeField]
    protected List<Subject> m_Subjects = new List<Subject>();

    protected void RegisterSubjectsList()
    {
        foreach (Subject subject in m_Subjects)
        {
            if (subject != null)
            {
                subject.RegisterObserver(this);
            }
        }
    }

    public virtual void OnNotify(ISubject aSubject, object aArgs)
    {
    }
}
