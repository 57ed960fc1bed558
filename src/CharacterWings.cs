/*
 * Finds a wing bone by name, tags its renderers and fades them to full transparency, and hides the
 * bone until Enable(true) is called. SetWingAlpha then fades those same renderers.
 */
using System.Collections.Generic;
using JalriZa.Extensions;
using UnityEngine;

public class CharacterWings : CharacterComponent
{
    private const string DEFAULT_WING_BONE_NAME = "Wings";
    private const string IGNORED_RENDERER_TAG   = "IgnoreRendererCollection";

    private GameObject              m_Wings         = null;
    [SerializeField]
    private string                  m_WingBone      = DEFAULT_WING_BONE_NAME;
    private List<Renderer>          m_WingRenderers = new List<Renderer>();

    public override void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        base.Initialize(characterId, characterData);

        Transform tempTransform = null;
        TransformExtensions.FindTransformContainingName(m_WingBone, transform, ref tempTransform, true, false);
        if (tempTransform != null)
        {
            m_Wings = tempTransform.gameObject;
            m_WingRenderers = new List<Renderer>(m_Wings.GetComponentsInChildren<Renderer>());
            m_WingRenderers.ForEach(delegate (Renderer renderer)
            {
                // Overwrites each renderer object's existing tag; Unity throws if this tag is not
                // defined in the project's tag list.
                renderer.gameObject.tag = IGNORED_RENDERER_TAG;
            });
            m_WingRenderers.SetRendererAlpha(0f, false);
        }
        // Runs even when no bone was found; in that case it does nothing and the renderer list
        // stays empty.
        Enable(false);
    }

    public void Enable(bool enable)
    {
        if (m_Wings != null)
        {
            m_Wings.SetActive(enable);
        }
    }
    
    public void SetWingAlpha(float targetAlpha)
    {
        m_WingRenderers.SetRendererAlpha(targetAlpha, false);
    }
}
