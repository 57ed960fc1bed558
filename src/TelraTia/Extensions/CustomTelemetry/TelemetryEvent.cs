using System.Collections.Generic;

namespace TelraTia.Extensions.CustomTelemetry
{
    /// <summary>
    /// One analytics event: a name and its parameters, in the order they were added.
    /// </summary>
    public class TelemetryEvent
    {
        private readonly string m_Name;
        private readonly Dictionary<string, string> m_Parameters = new Dictionary<string, string>();

        public TelemetryEvent(string name)
        {
            m_Name = name;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public Dictionary<string, string> Parameters
        {
            get { return m_Parameters; }
        }

        /// <summary>
        /// Sets a parameter; adding the same name again replaces its value.
        /// </summary>
        public void AddParameter(string name, string value)
        {
            m_Parameters[name] = value;
        }
    }
}
