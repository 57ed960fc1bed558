/*
 * Sets what happens when the intro video is skipped or finishes, and on a first run rewards
 * returning players. Players who have not completed the new FTUX are sent to the game scene
 * instead of the treetop. If they have no user type yet, those with earned achievement rewards get
 * type "1.0" plus armor and owned characters. Everyone else gets the current version label as
 * their type.
 */
using System.Collections.Generic;
using UnityEngine;
using TelraTia.VideoResources;
using JalriZa.Extensions;

public class IntroVideoResource : StreamingAssetsVideoResource
{   
    /// <summary>
    /// Substrings matched against achievement names to pick the armor slot to grant.
    /// </summary>
    private static readonly List<string> HEAD_ARMOR_NAMES = new List<string>() { "04", "06" };
    private static readonly List<string> BODY_ARMOR_NAMES = new List<string>() { "01", "03", "05", "07" };
    private static readonly List<string> LEGS_ARMOR_NAMES = new List<string>() { "02" };

    private const string GO_TO_GAME_SCENE_ACTION    = "GO_TO_GAME_SCENE";
    private const string GO_TO_TREETOP_ACTION       = "GO_TO_TREETOP";
        
    private void Awake()
    {
        // Treetop is the default; it is replaced below only for players who have not finished the
        // FTUX.
        m_OnSkipOrCompleteAction = GO_TO_TREETOP_ACTION;

        // Reward players that have previously unlocked achievements with armor
        if (Application.isPlaying && !SaveManager.Instance.HasCompletedNewFtux)
        {
            var hasSetUserType = !string.IsNullOrEmpty(SaveManager.Instance.UserType);
            // The user type is written only once, so the reward grant does not repeat on later
            // launches.
            if (!hasSetUserType)
            {                
                var nbRewards = AchievementManager.Instance.GetNbRewardsEarned();
                if (nbRewards > 0)
                {
                    SaveManager.Instance.UserType = "1.0";
                    RewardArmor();
                }
                else
                    SaveManager.Instance.UserType = Utils.GetVersionLabelString();
            }        

            if (!SaveManager.Instance.HasCompletedNewFtux)
                m_OnSkipOrCompleteAction = GO_TO_GAME_SCENE_ACTION;
        }
    }

    private void RewardArmor()
    {
        bool hasEarnedAchievement = false;

        var charactersList = eCharacterId.ALL;
        var achievementList = new List<Achievement>();

        foreach (var characterId in charactersList)
        {
            // Reset per character, so one character's completed achievements do not unlock
            // another.
            hasEarnedAchievement = false;                  
            achievementList = AchievementManager.Instance.GetAllAchievementsForCharacter(characterId);
            
            foreach (var achievement in achievementList)
            {
                if (achievement.IsCompleted)
                {
                    hasEarnedAchievement = true;

                    // Each slot's loop breaks on its first match, so an achievement grants at most
                    // one item per slot, though one name can match several slots.
                    foreach (var name in HEAD_ARMOR_NAMES)
                    {
                        if (achievement.Name.Contains(name))
                        {
                            RewardCharacterArmor(characterId, eBodyPartId.HEAD);
                            break;
                        }
                    }

                    foreach (var name in BODY_ARMOR_NAMES)
                    {
                        if (achievement.Name.Contains(name))
                        {
                            RewardCharacterArmor(characterId, eBodyPartId.BODY);
                            break;
                        }
                    }

                    foreach (var name in LEGS_ARMOR_NAMES)
                    {
                        if (achievement.Name.Contains(name))
                        {
                            RewardCharacterArmor(characterId, eBodyPartId.LEGS);
                            break;
                        }
                    }
                }
            }

            // Any character with at least one completed achievement is purchased with embers.
            if (hasEarnedAchievement)
                characterId.PurchaseCharacterWithEmbers();            
        }        
    }

    private void RewardCharacterArmor(eCharacterId characterId, eBodyPartId bodyPart)
    {
        // The armor id joins the character, the POWERUP enhancement and the body part with
        // underscores, and one unit is bought under the ARMOR activity.
        var armorId = string.Format("{0}_{1}_{2}", characterId, eArmourId.eEnhancement.POWERUP, bodyPart);
        StableDataManager.Instance.BuyItem(armorId, ActivityScrollableObject.eActivity.ARMOR, 1);
    }        
}
