using System.Collections.Generic;
using System.Text;
using TelraTia.Extensions.CustomTelemetry;
using UnityEngine;

/// <summary>
/// The analytics front end: every event is written to the log, with its parameters.
/// </summary>
public class LandanoTelemetryWrapper
{
    private const string LOG_PREFIX = "Telemetry: ";

    private static LandanoTelemetryWrapper m_Instance;

    public static LandanoTelemetryWrapper Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new LandanoTelemetryWrapper();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Logs the event eventName; a timed event is one whose duration the analytics service measures.
    /// </summary>
    public static void LogEvent(string eventName, Dictionary<string, string> parameters = null, bool timed = false)
    {
        StringBuilder line = new StringBuilder(LOG_PREFIX).Append(eventName);

        if (parameters != null && parameters.Count > 0)
        {
            line.Append(" {");
            bool first = true;
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                line.Append(first ? string.Empty : ", ").Append(parameter.Key).Append('=').Append(parameter.Value);
                first = false;
            }
            line.Append('}');
        }

        if (timed)
        {
            line.Append(" (timed)");
        }

        Debug.Log(line.ToString());
    }

    public void LogEvent(TelemetryEvent telemetryEvent, bool timed)
    {
        LogEvent(telemetryEvent.Name, telemetryEvent.Parameters, timed);
    }
}
