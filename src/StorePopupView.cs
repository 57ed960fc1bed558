using System;
using System.Collections.Generic;
using TelraTia.StoreFront;
using UnityEngine;

/// <summary>
/// The character store popup (STORE_POPUP) that the main menu opens with CHARACTER_ID: the
/// character's pack with its buy button and, when the character is also sold for embers
/// (EMBER_STORE, the ember price), its ember button. Once the pack is bought either way the popup
/// closes with UNLOCKED_PACK_NAMES, the names of the packs bought; closed otherwise, it unlocks none.
/// </summary>
public class StorePopupView : TransitionView
{
    public const string CHARACTER_ID_KEY = "CHARACTER_ID";
    public const string EMBER_PRICE_KEY = "EMBER_STORE";
    public const string UNLOCKED_PACK_NAMES_KEY = "UNLOCKED_PACK_NAMES";

    [SerializeField] private ExtendedStorePackController m_Pack;
    [SerializeField] private StoreEmberButton m_EmberButton;

    private readonly List<string> m_UnlockedPackNames = new List<string>();

    public override void OnViewLoaded(Dictionary<string, object> parameters)
    {
        eCharacterId characterId = (eCharacterId)parameters[CHARACTER_ID_KEY];
        object emberPrice;

        m_Pack.InitializePack(characterId);
        m_Pack.RegisterObserver(this);

        if (parameters.TryGetValue(EMBER_PRICE_KEY, out emberPrice))
        {
            m_EmberButton.Initialize(Convert.ToInt32(emberPrice), characterId);
            m_EmberButton.RegisterObserver(this);
        }
        else
        {
            m_EmberButton.gameObject.SetActive(false);
        }

        base.OnViewLoaded(parameters);
    }

    protected override void OnViewClosed()
    {
        m_Pack.UnregisterObserver(this);
        m_EmberButton.UnregisterObserver(this);
        base.OnViewClosed();
    }

    /// <summary>
    /// The pack reports a completed purchase; the ember button, the pack name bought with embers.
    /// </summary>
    public override void OnNotify(ISubject subject, object args)
    {
        base.OnNotify(subject, args);

        if (subject == (ISubject)m_Pack && args is StorePackController.eSubjectNotifications)
        {
            CloseUnlocked(m_Pack.PackName);
        }
        else if (subject == (ISubject)m_EmberButton && args is string)
        {
            CloseUnlocked((string)args);
        }
    }

    private void CloseUnlocked(string packName)
    {
        m_UnlockedPackNames.Add(packName);

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(UNLOCKED_PACK_NAMES_KEY, m_UnlockedPackNames);
        FlowManager.Instance.TriggerAction(FlowManager.CLOSE_ACTION, parameters);
    }
}
