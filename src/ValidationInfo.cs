using System.Collections.Generic;

/// <summary>
/// The warnings and errors found while loading and checking game data.
/// </summary>
public class ValidationInfo
{
    private readonly List<string> m_Warnings = new List<string>();
    private readonly List<string> m_Errors = new List<string>();

    public void AddWarning(string warning)
    {
        m_Warnings.Add(warning);
    }

    public void AddError(string error)
    {
        m_Errors.Add(error);
    }

    /// <summary>
    /// Adds the other record's warnings and errors to this one.
    /// </summary>
    public void Merge(ValidationInfo other)
    {
        if (other != null)
        {
            m_Warnings.AddRange(other.m_Warnings);
            m_Errors.AddRange(other.m_Errors);
        }
    }

    public void Clear()
    {
        m_Warnings.Clear();
        m_Errors.Clear();
    }
}
