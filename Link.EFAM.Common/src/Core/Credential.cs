using System;

namespace Link.EFAM.Core
{
    /// <summary>
    /// The user's sign-in to the agent web service and the server's settings that go with it.
    /// </summary>
    public class Credential
    {
        private Uri m_serverUrl;
        private string m_userId;
        private bool m_useRecycleBin;
        private bool m_allowSaveAs;

        /// <summary>
        /// Base address of the web service; the service name is resolved relative to it.
        /// </summary>
        public Uri ServerUrl
        {
            get
            {
                return m_serverUrl;
            }
            set
            {
                m_serverUrl = value;
            }
        }

        public string UserId
        {
            get
            {
                return m_userId;
            }
            set
            {
                m_userId = value;
            }
        }

        public bool UseRecycleBin
        {
            get
            {
                return m_useRecycleBin;
            }
            set
            {
                m_useRecycleBin = value;
            }
        }

        public bool AllowSaveAs
        {
            get
            {
                return m_allowSaveAs;
            }
            set
            {
                m_allowSaveAs = value;
            }
        }
    }
}
