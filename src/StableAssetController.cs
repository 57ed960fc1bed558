/*
 * Sets up the stable's per-character artwork and runs its payoff animations. Initialize picks
 * sprites by character, falling back to defaults with a logged warning, randomizes the top leaf
 * and foreground presets, and passes the character on to the vine and scoreboard. A payoff is a
 * chain of callbacks: the vine finishes, the scoreboard counts up, and then either the payoff
 * controller resumes or, when all achievements are earned, the fairy circles the stable and the
 * medal flips to gold before resuming. The two stored actions let the owner react when the high
 * score starts updating and when endless mode unlocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TelraTia.Extensions;
using TrophySystem;
using UnityEngine;

/// <summary>
/// Keeps track of all the assets and artwork that affect the state of the stable as a whole.
/// </summary>
public class StableAssetController : MonoBehaviour
{
    private const int NUMBER_OF_DOORS = 3;
    private const string SYMBOL_FORMAT = "Symbol{0}";
    private const string SYMBOL_DEFAULT = "SymbolLily";
    private const string GROUND_FORMAT = "Ground{0}";
    private const string CHARACTER_FLOWER_FORMAT = "Overlay_{0}";
    private const string CHARACTER_FLOWER_DEFAULT = "Overlay_Lily";

    private const string GOLD_MEDAL_SPRITE_NAME = "MedallionGold";

    // Z position used for the medal while it spins
    private const float MEDAL_DEPTH_ON_SPIN = -50f;

    /// <summary>
    /// Set by Initialize; both are null-checked before they are invoked, so callers may pass null.
    /// </summary>
    private Action m_OnHighScoreStartUpadting;
    private Action m_OnEndlessModeUnlocked;  

    [HeaderAttribute("Progression Assets")]
    [SerializeField]
    private StableScoreboard m_Scoreboard;
    [SerializeField]
    private ProgressionVine m_Vine;

    [HeaderAttribute("Background Assets")]
    [SerializeField]
    private LandanoSprite m_Symbol;
    [SerializeField]
    private LandanoSprite m_Medal;
    [SerializeField]
    private LandanoSprite m_TopLeaf;
    /// <summary>
    /// Candidate sprite names for the top leaf; Initialize picks one at random and silently keeps
    /// the current sprite if the atlas lacks it.
    /// </summary>
    [SerializeField]
    private List<string> m_TopLeafNames = new List<string> {};
    [SerializeField]
    private ParticleSystem m_EndlessModeParticles;

    [HeaderAttribute("Foreground Assets")]
    [SerializeField]
    private List<CarouselParallaxLayer> m_ParallaxLayers;
    [SerializeField]
    private GameObject m_ParallaxAnchor;
    [SerializeField]
    private LandanoSprite m_CharacterFlower;
    [SerializeField]
    private List<GameObject> m_ForegroundLeftPresets;
    [SerializeField]
    private List<GameObject> m_ForegroundRightPresets;

	[HeaderAttribute("SFX")]
	[SerializeField]
	private AudioClip m_EndlessUnlockedJingle = null;
	[SerializeField]
	private AudioClip m_EndlessCoinFlip = null;

	/// <summary>
	/// Limits the gold sprite swap during the spin to one time; nothing here clears it, so a later
	/// flip on the same component swaps nothing.
	/// </summary>
	private bool m_SpriteSwitched = false;
    /// <summary>
    /// Saved before the medal is pushed to MEDAL_DEPTH_ON_SPIN so OnRotationComplete can put it
    /// back.
    /// </summary>
    private Vector3 m_OriginalMedalPosition = Vector3.zero;
    private eCharacterId m_CharacterId;

    /// <summary>
    /// The index parameter is not read. The medal check runs before the callbacks are stored, but
    /// it only swaps sprites and invokes neither action.
    /// </summary>
    public void Initialize(int index, eCharacterId characterId, Action onHighScoreStartUpdating, Action onEndlessModeUnlocked)
    {
        m_CharacterId = characterId;

        if (m_Vine != null)
        {
            m_Vine.Initialize(characterId);
        }

        CheckIfEndlessMode(characterId);
        m_OnHighScoreStartUpadting = onHighScoreStartUpdating;
        m_OnEndlessModeUnlocked = onEndlessModeUnlocked;

        // Builds "Symbol" followed by the character's asset name; if the atlas lacks that sprite,
        // a warning is logged and SYMBOL_DEFAULT is used.
        string symbol = string.Format(SYMBOL_FORMAT, characterId.ToString().EnumToAssetName());
        if (m_Symbol != null)
        {
            if (m_Symbol.AtlasData.Sprites.Contains(symbol))
                m_Symbol.SwitchSprite(symbol);
            else
            {
                Debug.LogWarning("Could not find '" + symbol + "' in " + m_Symbol.AtlasData.name + ".");
                m_Symbol.SwitchSprite(SYMBOL_DEFAULT);
            }   
        }

        if (m_TopLeafNames.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so with three names the pick is
            // 0, 1 or 2.
            symbol = m_TopLeafNames[UnityEngine.Random.Range(0, m_TopLeafNames.Count)];
            if (m_TopLeaf != null && m_TopLeaf.AtlasData.Sprites.Contains(symbol))
            {

                m_TopLeaf.SwitchSprite(symbol);
            }
        }

        if (m_Scoreboard != null)
        {
            m_Scoreboard.Initialize(characterId);
        }

        for (int index2 = 0; index2 < m_ParallaxLayers.Count; index2++)
        {
            if (m_ParallaxLayers[index2] != null)
            {
                m_ParallaxLayers[index2].Initialize(m_ParallaxAnchor);
            }
        }

        SetupForegroundPresets(characterId);

        // Uses the same lookup-and-fallback pattern as the symbol, with the Overlay_ prefix and
        // CHARACTER_FLOWER_DEFAULT.
        symbol = string.Format(CHARACTER_FLOWER_FORMAT, characterId.ToString().EnumToAssetName());
        if (m_CharacterFlower != null)
        {
            if (m_CharacterFlower.AtlasData.Sprites.Contains(symbol))
                m_CharacterFlower.SwitchSprite(symbol);
            else
            {
                Debug.LogWarning("Could not find '" + symbol + "' in " + m_CharacterFlower.AtlasData.name + ".");
                m_CharacterFlower.SwitchSprite(CHARACTER_FLOWER_DEFAULT);
            }
        }
    }

    /// <summary>
    /// Runs when the fairy finishes its loop; the flip ends through ScaleToOriginal in
    /// OnPayoffComplete, which resumes the payoff.
    /// </summary>
    public void UnlockEndlessMode()
    {
        FlipCharacterMedal();
        m_EndlessModeParticles.Play();
    }

    /// <summary>
    /// Starts the payoff sequence.
    /// </summary>
    public void StartPayoffSequence()
    {
        // The vine's completion starts the scoreboard, so the two play one after the other.
        m_Vine.StartPayoff(OnVinePayoffComplete);

        if (m_OnHighScoreStartUpadting != null)
        {
            m_OnHighScoreStartUpadting.Invoke();
        }   
    }

    public void UpdateHighScore()
    {
        // Runs only the scoreboard count-up; its completion resumes the payoff only if one is
        // running.
        m_Scoreboard.StartPayoff(OnUpdateHighScoreComplete);

        if (m_OnHighScoreStartUpadting != null)
        {
            m_OnHighScoreStartUpadting.Invoke();
        }
    }

    public void Refresh(eCharacterId characterId)
    {
        m_Vine.Refresh(characterId);
        m_Scoreboard.Refresh((string)characterId);
    }

    private void FlipCharacterMedal()
    {
        m_OriginalMedalPosition = m_Medal.transform.localPosition;

        var spinPosition = m_OriginalMedalPosition;
        spinPosition.z = MEDAL_DEPTH_ON_SPIN;
        m_Medal.transform.localPosition = spinPosition;

        // The medal grows by a factor of 2 over one second while it spins for two seconds;
        // ScaleToOriginal then halves it over the next second, so it returns to its starting scale
        // as the spin ends.
        Hashtable ht = new Hashtable();
        ht.Add("amount", new Vector3(2f,2f,1f));
        ht.Add("oncompletetarget", this.gameObject);
        // iTween calls these methods by name on the target GameObject, so renaming any of them
        // breaks the chain without a compile error.
        ht.Add("oncomplete", "ScaleToOriginal");
        ht.Add("time", 1f);
        iTween.ScaleBy(m_Medal.gameObject, ht);

        Hashtable ht2 = new Hashtable();
        // 1460 degrees is four full turns plus 20, which leaves the medal slightly turned until
        // OnRotationComplete zeroes it.
        ht2.Add("y", 1460f);
        ht2.Add("onupdatetarget", this.gameObject);
        ht2.Add("onupdate", "OnRotationUpdate");
        ht2.Add("oncomplete", "OnRotationComplete");
        ht2.Add("oncompletetarget", this.gameObject);
        ht2.Add("time", 2f);
        iTween.RotateTo(m_Medal.gameObject, ht2);
		AudioManager.Instance.PlaySFX(m_EndlessCoinFlip);
    }

    private void OnRotationUpdate()
    {
        // The Euler y angle reads back between 0 and 360, so the check passes on each turn once
        // the angle is past 270; the flag limits the swap to the first of these.
        int rotation = (int)m_Medal.transform.rotation.eulerAngles.y ;
        if (rotation > 270 && !m_SpriteSwitched)
        {
            SwitchMedalSprite();
            m_SpriteSwitched = true;
        }
    }

    private void OnRotationComplete()
    {
        m_Medal.transform.localEulerAngles = Vector3.zero;

        m_Medal.transform.localPosition = m_OriginalMedalPosition;
    }

    private void ScaleToOriginal()
    {
        Hashtable ht3 = new Hashtable();
        ht3.Add("amount", new Vector3(0.5f,0.5f,1f));
        ht3.Add("time", 1f);
        ht3.Add("oncompletetarget", this.gameObject);
        // The payoff resumes when this scale-down finishes, not when the rotation ends.
        ht3.Add("oncomplete", "OnPayoffComplete");
        iTween.ScaleBy(m_Medal.gameObject, ht3);
    }

    private void CheckIfEndlessMode(eCharacterId character)
    {
        var isAllAchievementsEarned = AchievementManager.Instance.AreAllAchievementsEarned(character);
        if (isAllAchievementsEarned)
        {
            // If this character is in a non-endless payoff, the gold sprite is held back so the
            // flip can reveal it; otherwise it is shown at once.
            var isInPayoff = PayoffController.PayoffCharacter == character && !PayoffController.IsEndless;
            if (!isInPayoff)
            {
                SwitchMedalSprite();
            }
        }
    }

    private void SwitchMedalSprite()
    {
        if (m_Medal.AtlasData.Sprites.Contains(GOLD_MEDAL_SPRITE_NAME))
        {
            m_Medal.SwitchSprite(GOLD_MEDAL_SPRITE_NAME);
        }
    }

    private void SetupForegroundPresets(eCharacterId characterId)
    {
        // Left presets
        int randomIndex = UnityEngine.Random.Range(0, m_ForegroundLeftPresets.Count);
        for (int index = 0; index < m_ForegroundLeftPresets.Count; index++)
        {
            if (m_ForegroundLeftPresets[index] != null)
            {
                // Only the chosen preset stays active; every other non-null entry is deactivated.
                m_ForegroundLeftPresets[index].SetActive(index == randomIndex);
            }
        }

        // Right presets
        int randomRightIndex = UnityEngine.Random.Range(0, m_ForegroundRightPresets.Count);
        // Matching positions across the two lists are avoided by wrapping. For example, with four
        // right presets, a left pick of 3 and a right pick of 3 moves the right pick to 0.
        if (randomIndex == randomRightIndex)
        {
            // Move randomRightIndex up so no repeat is possible
            randomRightIndex = (randomRightIndex + 1) % m_ForegroundRightPresets.Count;
        }
        for (int index = 0; index < m_ForegroundRightPresets.Count; index++)
        {
            if (m_ForegroundRightPresets[index] != null)
            {
                m_ForegroundRightPresets[index].SetActive(index == randomRightIndex);
            }
        }
    }

    /// <summary>
    /// Used by UpdateHighScore; it resumes only while a payoff is running, whereas OnPayoffComplete
    /// resumes every time.
    /// </summary>
    private void OnUpdateHighScoreComplete()
    {
        if (PayoffController.IsInPayoff)
        {
            PayoffController.ResumePayoff();
        }
    }

    private void OnScoreboardPayoffComplete()
    {
        // Achievements are read again here, after the vine and scoreboard have played.
        if (!AchievementManager.Instance.AreAllAchievementsEarned(m_CharacterId))
        {
            OnPayoffComplete();
        }
        else
        {
            EndlessModeFairyBehaviour();
        }
    }

    private void OnVinePayoffComplete()
    {
        m_Scoreboard.StartPayoff(OnScoreboardPayoffComplete);
    }

    private void EndlessModeFairyBehaviour()
    {
        // This acts only while the main menu is showing; in any other view, neither the fairy loop
        // nor the medal flip starts from here.
        if (FlowManager.Instance.CurrentView is MainMenuView)
        {
            var mainMenu = FlowManager.Instance.CurrentView as MainMenuView;

            AudioManager.Instance.PlayJingle(m_EndlessUnlockedJingle);

            // UnlockEndlessMode runs when the loop ends, but the endless-unlocked action below
            // fires right away.
            mainMenu.FairyGuide.LoopAroundStable(1000f, UnlockEndlessMode);

            if (m_OnEndlessModeUnlocked != null)
            {
                m_OnEndlessModeUnlocked.Invoke();
            }
        }
    }

    private void OnPayoffComplete()
    {
        PayoffController.ResumePayoff();
    }

    public void SetupAllAssets(eCharacterId character)
    {
        // Delegates to the vine only; the scoreboard and medal are left as they are.
        m_Vine.PlaceAllItems(character);
    }
}
