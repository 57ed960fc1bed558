/*
 * Moves a shadow object under a named transform found in the character hierarchy and applies a
 * fixed local position and rotation.
 */
using JalriZa.Extensions;
using UnityEngine;

public class CharacterShadow : CharacterComponent
{
    [SerializeField]
    private GameObject  m_Shadow            = null;
    [SerializeField]
    private string      m_TransformParentName = null;
    [SerializeField]
    private Vector3     m_LocalPosition     = Vector3.zero;
    [SerializeField]
    private Vector3     m_LocalRotation     = Vector3.zero;

    public override void Initialize (eCharacterId characterId, CharacterData characterData)
    {
        base.Initialize(characterId, characterData);

        Transform shadowParent = null;
        // The search starts from this object's parent, so the shadow can attach to bones outside
        // this component's own subtree. If nothing matches, the shadow stays where it was.
        TransformExtensions.FindTransformContainingName(m_TransformParentName, transform.parent, ref shadowParent, true, false);
        if (shadowParent != null)
        {
            m_Shadow.transform.parent = shadowParent;
            m_Shadow.transform.localPosition = m_LocalPosition;
            m_Shadow.transform.localEulerAngles = m_LocalRotation;
        }
    }
}
