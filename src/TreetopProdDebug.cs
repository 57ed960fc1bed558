/*
 * Draws an on-screen button that wipes all saved progress and rebuilds the treetop view. It needs
 * a TreetopView on the same GameObject, which Awake fetches.
 */
using UnityEngine;

using JalriZa.Extensions;
using TrophySystem;

public class TreetopProdDebug : MonoBehaviour
{
    private TreetopView m_View;

    private float m_ButtonWidth;
    private float m_ButtonHeight;

    private void Awake()
    {
        m_View = GetComponent<TreetopView>();
    }

    private void OnGUI()
    {
        // Sized from the screen height each frame: on a screen 1080 pixels tall the button is 54
        // high and 64.8 wide.
        m_ButtonHeight = Screen.height / 20f;
        m_ButtonWidth = m_ButtonHeight * 1.2f;

        if (GUI.Button(new Rect(0, 0, m_ButtonWidth, m_ButtonHeight), "Force Reset\nEVERYTHING"))
        {
            // Touches are cancelled first so that no gesture in progress acts on state while it is
            // being reset.
            SingletonComponent<TouchManager>.Instance.CancelAllTouches();
            
            SaveManager.Instance.ResetGame();

            // Reset the stable (You'll be super lonely without your Spirit Friend, though)
            SaveManager.Instance.ResetStable();
            AchievementManager.Instance.Reset();
            GameStatistics.Instance.ResetAll();
            TrophyManager.Instance.ResetAll();
            EmberManager.Instance.SetTotalEmbers(0f);

            foreach (var character in eCharacterId.ALL)
            {
                character.ResetCharacterEmberPurchase();
            }

            StableDataManager.Instance.LockAllItems();

            // The evolution is initialized before the controller because the controller is given
            // its ProgressionState.
            m_View.TreetopEvolution.Initialize();
            m_View.TreetopController.Initialize(m_View.TreetopEvolution.ProgressionState, false);
        }
    }
}
