/*
 * Shows a character's high score or name, and animates the score counting up during a payoff.
 * Initialize chooses the starting text. StartPayoff records the previous and new high scores and
 * sets a flag that Update checks each frame to advance UpdateScore until the target is reached,
 * after which the stored callback fires once.
 */
using System;
using UnityEngine;

/// <summary>
/// Tracks and updates the upper-right high score.
/// </summary>
public class StableScoreboard : MonoBehaviour 
{
    private const string PETAL_PROGRESSION_KEY = "PetalGoalProgression";
    private const float SCORE_UPDATE_TIME = 1f;
    private const string LOCALIZATION_KEY_CHARACTER_NAME = "{0}_NAME";

    [SerializeField]
    private BoundedText m_ScoreText;

    private eCharacterId m_CharacterId;
    private Action m_OnPayoffComplete;
    private bool m_UpdatingHighScore = false;

    private float m_StartScore;
    private float m_CurrentHighScore;
    private int m_TargetHighScore;

    private bool m_ScoreHasUpdated = false;

    void Update()
    {
        if (m_UpdatingHighScore)
        {
            UpdateScore();
        }
    }

    public void Initialize(eCharacterId characterId)
    {
        m_CharacterId = characterId;
        // In this character's non-endless payoff the previous score is shown, so the count-up
        // starts from it; with no rewards or a score below 1, the localized name from the
        // "{0}_NAME" key is shown instead.
        if (PayoffController.IsInPayoff && PayoffController.PayoffCharacter == characterId && !PayoffController.IsEndless && AchievementManager.Instance.GetNbRewardsEarned(characterId) > 0 && AchievementManager.Instance.GetHighScore(characterId) > 0)
        {
            m_ScoreText.UpdateText(AchievementManager.Instance.GetPreviousHighScore(characterId).ToString());
        }
        else if (AchievementManager.Instance.GetNbRewardsEarned(characterId) == 0 || AchievementManager.Instance.GetHighScore(characterId) < 1)
        {
            m_ScoreText.UpdateText(LocalizationManager.Instance.GetLocalizedString(String.Format(LOCALIZATION_KEY_CHARACTER_NAME, characterId.ToString())));
        }
        else
        {
            m_ScoreText.UpdateText(AchievementManager.Instance.GetHighScore(characterId).ToString());
        }
    }

    public void StartPayoff(Action onPayoffComplete)
    {
        // m_ScoreHasUpdated is set when a count-up finishes and is never reset here, so later
        // calls skip the animation and invoke the callback at once.
        if (!m_ScoreHasUpdated)
        {
            m_OnPayoffComplete = onPayoffComplete;
            m_StartScore = AchievementManager.Instance.GetPreviousHighScore(m_CharacterId);
            m_CurrentHighScore = m_StartScore;
            m_TargetHighScore = AchievementManager.Instance.GetHighScore(m_CharacterId);
            m_UpdatingHighScore = true;
        }
        else if (onPayoffComplete != null)
        {
            onPayoffComplete.Invoke();
        }
    }

    public void UpdateScore()
    {
        if(m_CurrentHighScore <= m_TargetHighScore && !m_ScoreHasUpdated)
        {
            // The step is sized so the full gap is covered in SCORE_UPDATE_TIME seconds. For
            // example, going from 100 to 400 at 60 fps adds 5 per frame. If the target equals
            // the current value, the count-up finishes on the first frame.
            m_CurrentHighScore += (m_TargetHighScore - m_StartScore) * (Time.deltaTime / SCORE_UPDATE_TIME);
            // Clamping stops the displayed value from going past the target; the callback runs
            // before the final value is written to the text.
            if (m_CurrentHighScore >= m_TargetHighScore)
            {
                m_CurrentHighScore = m_TargetHighScore;
                m_UpdatingHighScore = false;
                m_ScoreHasUpdated = true;
                OnPayoffComplete();
            }
            m_ScoreText.UpdateText(((int)m_CurrentHighScore).ToString());
        }
    }

    /// <summary>
    /// Shows the current high score directly, without the count-up.
    /// </summary>
    public void Refresh(string characterId)
    {
        m_ScoreText.UpdateText(AchievementManager.Instance.GetHighScore((eCharacterId)characterId).ToString());
    }

    private void OnPayoffComplete()
    {
        if (m_OnPayoffComplete != null)
        {
            m_OnPayoffComplete.Invoke();
            // Cleared after the call so the callback fires only once per StartPayoff.
            m_OnPayoffComplete = null;
        }
    }
}
