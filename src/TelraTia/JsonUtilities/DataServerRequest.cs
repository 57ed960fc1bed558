namespace TelraTia.JsonUtilities
{
    /// <summary>
    /// The answer of the data server to one file request: the file's text, or an error.
    /// </summary>
    public class DataServerRequest
    {
        private readonly string m_Data;
        private readonly bool m_DidError;

        public DataServerRequest(string data, bool didError)
        {
            m_Data = data;
            m_DidError = didError;
        }

        public string Data
        {
            get { return m_Data; }
        }

        public bool DidError
        {
            get { return m_DidError; }
        }
    }
}
