/*
 * Tracks the distance travelled as a fraction of a set length and maps that fraction to a time of
 * day. Initialize sets the length and resets progress. Each unpaused LateUpdate adds the frame's
 * movement magnitude, then recomputes the time of day from a threshold table. The delegate is
 * invoked whenever the time of day changes. Thresholds default to four constants and can be
 * replaced once from configuration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DayCycleController : MonoBehaviour
{
    public delegate void OnTimeOfDayChangedDelegate(eTimeOfDay currentTime);

    public enum eTimeOfDay
    {
        SUNRISE,
        DAY,
        DUSK,
        NIGHT,
        DAWN
    }

    private const string TIME_OF_DAY_THRESHOLDS_KEY = "TimeOfDayThresholds";

    private const float DEFAULT_SUNRISE_THRESHOLD = 0.2f;
    private const float DEFAULT_DAY_THRESHOLD = 0.5f;
    private const float DEFAULT_DUSK_THRESHOLD = 0.6f;
    private const float DEFAULT_NIGHT_THRESHOLD = 0.9f;

    public OnTimeOfDayChangedDelegate m_OnTimeOfDayChangedDelegate;

    /// <summary>
    /// Maps each threshold ratio to the time of day that lasts until DayCycleRatio reaches it;
    /// LoadTimeOfDayThresholds builds it once.
    /// </summary>
    protected Dictionary<float, eTimeOfDay> m_TimeOfDayThresholds;
    protected IList<float> m_TimeOfDayThresholdKeys;
    protected eTimeOfDay m_TimeOfDay;
    private float m_CurrentDistance;
    private float m_MaxDistance;
    private bool m_UpdateDistance = true;

    public eTimeOfDay TimeOfDay { get { return m_TimeOfDay; } }
    /// <summary>
    /// Initialize must run first so that m_MaxDistance holds the length to cover; the ratio goes
    /// past 1 once the distance exceeds that length.
    /// </summary>
    public float DayCycleRatio { get { return m_CurrentDistance / m_MaxDistance; } }
    /// <summary>
    /// Gives progress through the current threshold interval. With the default keys and a
    /// DayCycleRatio of 0.55, the loop stops at the interval 0.5 to 0.6 and returns (0.55-0.5)/0.1
    /// = 0.5. If no interval matches, the final bounds (last key to 1) are used.
    /// </summary>
    public float TimeOfDayRatio
    {
        get
        {
            float minCycleRatio = 0.0f;
            float maxCycleRatio = 1.0f;

            for (int i = 0; i <= TimeOfDayThresholdKeys.Count; i++)
            {
                minCycleRatio = i > 0 ? TimeOfDayThresholdKeys.ElementAt(i - 1)
                                      : 0.0f;
                maxCycleRatio = i < TimeOfDayThresholdKeys.Count ? TimeOfDayThresholdKeys.ElementAt(i)
                                                                 : 1.0f;
                if ((minCycleRatio <= DayCycleRatio) && (DayCycleRatio < maxCycleRatio))
                {
                    break;
                }
            }

            float totalCycleRatio = maxCycleRatio - minCycleRatio;
            // A zero-width interval would divide by zero, so a width of 1 is used instead.
            totalCycleRatio = (totalCycleRatio > 0.0f) ? totalCycleRatio : 1.0f;

            return (DayCycleRatio - minCycleRatio) / totalCycleRatio;
        }
    }

    public bool IsUpdatingDistance
    {
        get
        {
            return m_UpdateDistance;
        }
        set
        {
            m_UpdateDistance = value;
        }
    }

    protected IList<float> TimeOfDayThresholdKeys
    {
        get
        {
            if (m_TimeOfDayThresholdKeys == null)
            {
                // Caches the keys on first use, in the order the dictionary enumerates them; later
                // changes to the dictionary are not reflected.
                m_TimeOfDayThresholdKeys = new List<float>(m_TimeOfDayThresholds.Keys).AsReadOnly();
            }
            return m_TimeOfDayThresholdKeys;
        }
    }

    protected virtual void LateUpdate()
    {
        // While paused, neither the distance nor the time of day advances.
        if (PauseManager.Instance.IsPaused)
        {
            return;
        }

        if (m_UpdateDistance)
        {
            m_CurrentDistance += FrameUpdateVariables.DeltaMovement.magnitude;
        }

        UpdateTimeOfDay();
    }

    public override string ToString()
    {
        string infoText = "DayCycleController\n";
        infoText += "\nTime of Day : " + TimeOfDay.ToString();
        infoText += "\nCycle Ratio : " + DayCycleRatio.ToString("F2");
        infoText += "\nDistance Covered : " + m_CurrentDistance.ToString("F0");
        infoText += "\nBiome Length : " + m_MaxDistance.ToString("F0");
        return infoText;
    }

    public virtual void Initialize(float distanceToCover)
    {
        m_MaxDistance = distanceToCover;
        // Resets progress only; thresholds that are already loaded are kept.
        m_CurrentDistance = 0;
        LoadTimeOfDayThresholds();
    }

    /// <summary>
    /// Overridable hook that receives the new time of day; with no subscribers it does nothing.
    /// </summary>
    protected virtual void TriggerTimeOfDayChange()
    {
        if (m_OnTimeOfDayChangedDelegate != null)
        {
            m_OnTimeOfDayChangedDelegate(m_TimeOfDay);
        }
    }

    private void UpdateTimeOfDay()
    {
        LoadTimeOfDayThresholds();
        eTimeOfDay previousTimeOfDay = TimeOfDay;
        // A ratio at or past every threshold falls through to DAWN. Otherwise the first key above
        // the ratio picks the label: with the defaults, 0.55 is below 0.6 and gives DUSK.
        m_TimeOfDay = eTimeOfDay.DAWN;
        for (int i = 0; i < TimeOfDayThresholdKeys.Count; i++)
        {
            if (DayCycleRatio < TimeOfDayThresholdKeys[i])
            {
                m_TimeOfDay = m_TimeOfDayThresholds[TimeOfDayThresholdKeys[i]];
                break;
            }
        }
        // Subscribers are notified only on a change, not every frame.
        if (previousTimeOfDay != m_TimeOfDay)
        {
            TriggerTimeOfDayChange();
        }
    }

    private void LoadTimeOfDayThresholds()
    {
        // The body runs only once, so calling this every frame from UpdateTimeOfDay costs just the
        // null check.
        if (m_TimeOfDayThresholds == null)
        {
            m_TimeOfDayThresholds = new Dictionary<float, eTimeOfDay>()
            {
                { DEFAULT_SUNRISE_THRESHOLD, eTimeOfDay.SUNRISE },
                { DEFAULT_DAY_THRESHOLD, eTimeOfDay.DAY },
                { DEFAULT_DUSK_THRESHOLD, eTimeOfDay.DUSK },
                { DEFAULT_NIGHT_THRESHOLD, eTimeOfDay.NIGHT },
            };

            // Configuration replaces the defaults only when it supplies exactly four strictly
            // increasing values; otherwise the defaults stay.
            object customTODThresholdArray = GenericFunctions.GetConfigurationArrayList(TIME_OF_DAY_THRESHOLDS_KEY, null);
            if (customTODThresholdArray is ArrayList)
            {
                List<float> customTODThresholds = new List<float>();
                foreach (var thresholdObject in ((ArrayList)customTODThresholdArray))
                {
                    // Each entry is converted through double, so it must be convertible or Convert
                    // throws.
                    customTODThresholds.Add((float)System.Convert.ToDouble(thresholdObject));
                }

                bool validInput = (customTODThresholds.Count == m_TimeOfDayThresholds.Count);
                if (validInput)
                {
                    for (int i = 0; i < (customTODThresholds.Count - 1); ++i)
                    {
                        if (customTODThresholds[i] >= customTODThresholds[i + 1])
                        {
                            validInput = false;
                            break;
                        }
                    }
                }

                if (validInput)
                {
                    // The custom values map in order to SUNRISE, DAY, DUSK and NIGHT, matching the
                    // default layout.
                    m_TimeOfDayThresholds.Clear();
                    m_TimeOfDayThresholds.Add(customTODThresholds[0], eTimeOfDay.SUNRISE);
                    m_TimeOfDayThresholds.Add(customTODThresholds[1], eTimeOfDay.DAY);
                    m_TimeOfDayThresholds.Add(customTODThresholds[2], eTimeOfDay.DUSK);
                    m_TimeOfDayThresholds.Add(customTODThresholds[3], eTimeOfDay.NIGHT);
                }
            }
        }
    }
}
