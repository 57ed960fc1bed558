/*
 * Plays the player's movement and pickup sounds through AudioManager. Gallop, jump and landing
 * clips are chosen per biome from a dictionary keyed by the biome id's string form, and a wet
 * gallop clip is used while rainy weather is set. The gallop and the slide run as tagged looping
 * sounds. The gallop tag is built from the biome name, so moving to another biome stops the old
 * loop and starts one under a new tag. PlayButtSlideSFX and OnWeatherChanged both stop the gallop,
 * and OnDestroy removes both loops at once.
 */
using System.Collections.Generic;
using UnityEngine;
using static CustomSerializableDictionary;

/// <summary>Manages SFX relating to the Player.</summary>
public class PlayerSFXController : MonoBehaviour
{
    /// <summary>
    /// Holds one biome's clips; only GallopSFX, WetGallopSFX, JumpSFX and LandingSFX are read here.
    /// </summary>
    [System.Serializable]
    public struct MovementSFX
    {
        public AudioClip GallopSFX;
        public AudioClip JumpSFX;
        public AudioClip LandingSFX;
        public AudioClip WetGallopSFX;
        public AudioClip WetJumpSFX;
        public AudioClip WetLandingSFX;
    }

    /// <summary>
    /// When false, ShouldUpdateGallopSFX returns false, so PlayGallopSFX does nothing; setting it
    /// does not stop a loop that is already playing.
    /// </summary>
    public bool ShouldGallop
    {
        get
        {
            return m_ShouldGallop;
        }

        set
        {
            m_ShouldGallop = value;
        }
    }

    /// <summary>
    /// Starts at DESERT. Jump and landing read this stored id rather than the current one from
    /// FrameUpdateVariables.
    /// </summary>
    private eBiomeId m_CurrentBiomeId = eBiomeId.DESERT;
    private bool m_ShouldGallop = true;

    /// <summary>
    /// Example: a biome whose id prints as DESERT gets the loop tag GallopDESERT.
    /// </summary>
    private const string GALLOP_SFX_FORMAT = "Gallop{0}";

    [SerializeField]
    private StringMovementSFXDictionary m_BiomeMovementSFXDictionary;

    /// <summary>
    /// Stays null until the first gallop starts; the stop and update checks treat a null or empty
    /// tag as nothing playing.
    /// </summary>
    private string m_CurrentGallopTag;

    private const string BUTT_SLIDE_SFX_TAG = "BUTT_SLIDE_SFX_TAG";

    [SerializeField]
    private AudioClip m_ButtSlideStart;

    [SerializeField]
    private AudioClip m_ButtSlideLoop;

    [SerializeField]
    private AudioClip m_ButtSlideEnd;

    private bool m_IsWet = false;

    [SerializeField]
    private List<AudioClip> m_LaneChangeSFX = new List<AudioClip>();

    [SerializeField]
    private List<AudioClip> m_PetalCollectSFX = new List<AudioClip>();

    [SerializeField]
    private List<AudioClip> m_EmberCollectSFX = new List<AudioClip>();

    [SerializeField]
    private List<AudioClip> m_NeighSFX = new List<AudioClip>();

    [SerializeField]
    private List<AudioClip> m_PowerupCollectSFX = new List<AudioClip>();

    [SerializeField]
    private List<AudioClip> m_HeartCollectSFX = new List<AudioClip>();

    private void OnDestroy()
    {
        // Removes both loops at once rather than letting them finish; the IsInstanceNull checks
        // inside the stop methods skip the manager when none exists.
        StopGallopSFX(true);
        StopButtSlideSFX(true);
    }

    /// <summary>Attempts to the play the gallop sfx of the current biome. Does nothing if it's already playing.</summary>
    public void PlayGallopSFX()
    {
        if (ShouldUpdateGallopSFX() == true)
        {
            // The old loop is stopped first because the new one may use a different tag or clip.
            StopGallopSFX();

            m_CurrentBiomeId = FrameUpdateVariables.CurrentBiomeId;
            // The tag is set even when the dictionary has no entry, so while nothing plays under
            // it, later calls pass ShouldUpdateGallopSFX and retry the lookup.
            m_CurrentGallopTag = string.Format(GALLOP_SFX_FORMAT, m_CurrentBiomeId.ToString());

            if (m_BiomeMovementSFXDictionary.ContainsKey(m_CurrentBiomeId.ToString()))
            {
                AudioClip gallop = m_BiomeMovementSFXDictionary[m_CurrentBiomeId.ToString()].GallopSFX;

                // Falls back to the dry gallop when the biome has no wet clip.
                if (m_IsWet)
                {
                    if (m_BiomeMovementSFXDictionary[m_CurrentBiomeId.ToString()].WetGallopSFX != null)
                    {
                        gallop = m_BiomeMovementSFXDictionary[m_CurrentBiomeId.ToString()].WetGallopSFX;
                    }
                }

                AudioManager.Instance.PlayLoopingSFX(m_CurrentGallopTag, gallop);
            }
        }
    }

    /// <summary>Attempts to stop the gallop SFX that is playing. Does nothing if its not playing.</summary>>
    /// <param name="immediate">Should the SFX end immediately or allowed to finish playing?</param>
    public void StopGallopSFX(bool immediate = false)
    {
        // IsInstanceNull is checked before Instance is touched. Nothing happens when no gallop tag
        // has been set yet.
        if (AudioManager.IsInstanceNull == false && string.IsNullOrEmpty(m_CurrentGallopTag) == false && AudioManager.Instance.IsLoopingSFXPlaying(m_CurrentGallopTag) == true)
        {
            // When immediate is true, the loop is removed at once; otherwise it goes through
            // StopLoopingSFX.
            if (immediate == true)
            {
                AudioManager.Instance.RemoveLoopingSFX(m_CurrentGallopTag);
            }
            else
            {
                AudioManager.Instance.StopLoopingSFX(m_CurrentGallopTag);
            }
        }
    }

    /// <summary>Plays the biome's jump SFX</summary>
    public void PlayJumpSFX()
    {
        if (m_CurrentBiomeId == null)
        {
            m_CurrentBiomeId = FrameUpdateVariables.CurrentBiomeId;
        }

        if (m_BiomeMovementSFXDictionary.ContainsKey(m_CurrentBiomeId.ToString()))
        {
            AudioManager.Instance.PlaySFX(m_BiomeMovementSFXDictionary[m_CurrentBiomeId.ToString()].JumpSFX);
        }
    }

    /// <summary>Plays the biome's jump landing SFX</summary>
    public void PlayLandingSFX()
    {
        if (m_CurrentBiomeId == null)
        {
            m_CurrentBiomeId = FrameUpdateVariables.CurrentBiomeId;
        }

        if (m_BiomeMovementSFXDictionary.ContainsKey(m_CurrentBiomeId.ToString()))
        {
            AudioManager.Instance.PlaySFX(m_BiomeMovementSFXDictionary[m_CurrentBiomeId.ToString()].LandingSFX);
        }
    }

    /// <summary>Attempts to the play the butt slide SFX. Does nothing if it's already playing.</summary>
    public void PlayButtSlideSFX()
    {
        if (AudioManager.IsInstanceNull == false && AudioManager.Instance.IsLoopingSFXPlaying(BUTT_SLIDE_SFX_TAG) == false)
        {
            // The start, loop and end clips share one fixed tag, so only one slide loop runs at a
            // time; the gallop is stopped so the two don't overlap.
            AudioManager.Instance.PlayLoopingSFX(BUTT_SLIDE_SFX_TAG, m_ButtSlideStart, m_ButtSlideLoop, m_ButtSlideEnd);
            StopGallopSFX();
        }
    }

    /// <summary>Attempts to stop the butt slide SFX that is playing. Does nothing if its not playing.</summary>>
    /// <param name="immediate">Should the SFX end immediately or allowed to finish playing?</param>
    public void StopButtSlideSFX(bool immediate = false)
    {
        if (AudioManager.IsInstanceNull == false && AudioManager.Instance.IsLoopingSFXPlaying(BUTT_SLIDE_SFX_TAG) == true)
        {
            if (immediate == true)
            {
                AudioManager.Instance.RemoveLoopingSFX(BUTT_SLIDE_SFX_TAG);
            }
            else
            {
                AudioManager.Instance.StopLoopingSFX(BUTT_SLIDE_SFX_TAG);
            }
        }
    }

    public void PlayLaneChangeSFX()
    {
        PlayRandomSFX(m_LaneChangeSFX);
    }

    public void PlayPetalCollectSFX()
    {
        PlayRandomSFX(m_PetalCollectSFX);
    }

    public void PlayEmberCollectSFX()
    {
        PlayRandomSFX(m_EmberCollectSFX);
    }

    public void PlayNeighSFX()
    {
        PlayRandomSFX(m_NeighSFX);
    }

    public void PlayHeartCollectSFX()
    {
        PlayRandomSFX(m_HeartCollectSFX);
    }

    public void PlayPowerupCollectSFX()
    {
        PlayRandomSFX(m_PowerupCollectSFX);
    }

    public void OnWeatherChanged(eWeatherId weatherId)
    {
        // Entering rain, light rain or storm while dry switches to wet. Any call while already wet
        // switches back to dry, whatever the new weather. Either way the gallop is stopped so that
        // a later PlayGallopSFX can pick the clip for the new state.
        if (m_IsWet == false &&
            (weatherId == eWeatherId.RAIN ||
            weatherId == eWeatherId.LIGHT_RAIN ||
            weatherId == eWeatherId.STORM))
        {
            m_IsWet = true;
            StopGallopSFX();
        }
        else if (m_IsWet == true)
        {
            m_IsWet = false;
            StopGallopSFX();
        }
    }

    /// <summary>Should the player's gallop sfx be updated?	</summary>
    /// <returns>Returns true if the player has moved to a different biome or if the SFX has been stopped</returns>
    private bool ShouldUpdateGallopSFX()
    {
        if (m_ShouldGallop == true)
        {
            // An update is needed when the biome changed, no tag exists yet, or the tagged loop is
            // no longer playing; the last case restarts a gallop that a slide or weather change
            // has stopped.
            if (m_CurrentBiomeId != FrameUpdateVariables.CurrentBiomeId || string.IsNullOrEmpty(m_CurrentGallopTag) == true || AudioManager.Instance.IsLoopingSFXPlaying(m_CurrentGallopTag) == false)
            {
                return true;
            }
        }

        return false;
    }

    private void PlayRandomSFX(List<AudioClip> audioClips)
    {
        // Empty lists play nothing. Random.Range with int arguments excludes the upper bound, so
        // every index it picks is valid.
        if (audioClips.Count > 0)
        {
            AudioManager.Instance.PlaySFX(audioClips[Random.Range(0, audioClips.Count)]);
        }
    }
}
