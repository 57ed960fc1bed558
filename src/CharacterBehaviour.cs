/*
 * Root behaviour of a character object. Initialize stores the id and data, applies the device-tier
 * optimization and sets up the hair. It then hands the same id and data to every
 * CharacterComponent found below it, and registers for pause callbacks last. Pausing stops the
 * animator and resuming restores its speed through an overridable method. Components can be looked
 * up by type or shared with another character's behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterBehaviour : MonoBehaviour, ITieredOptimization, IPausable
{
    public const string CHARACTER_RESOURCE_PREFAB_PATH = "Prefabs/Characters/{0}/{1}{0}";
    public const string MAIN_MENU_ID = "MainMenu";
    public const string STABLE_ID = "Stable";
    public const string IN_GAME_ID = "InGame";

    protected CharacterData m_CharacterData;
    protected Animator m_Animator;
    protected CharacterHair m_CharacterHair;

    protected PausableComponent m_PausableComponent;

    protected eCharacterId m_CharacterId = eCharacterId.LILY;
    protected bool m_EnableHairMovement = true;

    private List<CharacterComponent> m_CharacterComponents;
    protected List<CharacterComponent> CharacterComponents
    {
        get
        {
            if (m_CharacterComponents == null)
            {
                // Cached on first use; the true argument includes components on inactive children,
                // and later hierarchy changes are not picked up.
                m_CharacterComponents = new List<CharacterComponent>(GetComponentsInChildren<CharacterComponent>(true));
            }
            return m_CharacterComponents;
        }
    }

    protected virtual void Awake() { }

    protected virtual void OnDestroy()
    {
        if (m_PausableComponent != null)
        {
            m_PausableComponent.Unregister();
        }
    }

    public void OnPause()
    {
        m_Animator.speed = 0f;
    }

    public void OnResume()
    {
        // Goes through the virtual method so subclasses can restore a speed other than 1.
        UpdateAnimatorSpeed();
    }

	public virtual void Initialize(eCharacterId characterId, CharacterData characterData)
    {
        m_CharacterId = characterId;
        m_CharacterData = characterData;

        m_Animator = GetComponent<Animator>();

        // Runs before the hair setup because the tier methods set m_EnableHairMovement, which is
        // passed to the hair.
        TieredOptimizationHelper.Optimize(this);

        m_CharacterHair = GetComponent<CharacterHair>();
        if (m_CharacterHair != null)
        {
            m_CharacterHair.Initialize(m_EnableHairMovement);
        }

        foreach (CharacterComponent component in CharacterComponents)
        {
            component.Initialize(m_CharacterId, m_CharacterData);
        }

        // Created last; OnDestroy unregisters only when this exists, that is, after Initialize.
        m_PausableComponent = new PausableComponent(this);
    }

    public T GetCharacterComponent<T>() where T : CharacterComponent
    {
        foreach (CharacterComponent component in CharacterComponents)
        {
            // Returns the first match in child order, and a subclass of T counts as a match.
            if (component is T)
            {
                return component as T;
            }
        }

        return null;
    }

    public void CopyCharacterComponents(CharacterBehaviour originalBehaviour, bool replace = true)
    {
        if (replace)
        {
            CharacterComponents.Clear();
        }
        // Shares the other behaviour's component instances rather than copying them; with replace
        // false they are appended, so a component can appear twice.
        CharacterComponents.AddRange(originalBehaviour.CharacterComponents);
    }

    public void EditorSetup(eCharacterId characterId)
    {
        m_CharacterHair = GetComponent<CharacterHair>();
        if (m_CharacterHair != null)
        {
            m_CharacterHair.EditorSetup();
        }

        foreach (CharacterComponent component in CharacterComponents)
        {
            component.EditorSetup(characterId);
        }
    }

    protected virtual void UpdateAnimatorSpeed()
    {
        m_Animator.speed = 1f;
    }

    public virtual void HighEndOptimization()
    {
        m_EnableHairMovement = true;
    }

    public virtual void MidEndOptimization()
    {
        m_EnableHairMovement = true;
    }

    public virtual void LowEndOptimization()
    {
        m_EnableHairMovement = true;
    }

    public virtual void LowEndAndroidOptimization()
    {
        // Low-end Android uses the low-end settings unless a subclass overrides this.
        LowEndOptimization();
    }
}
