/*
 * Holds one user record that GetManagerList returns, an ID and a name, filled by XmlSerializer
 * through the public properties.
 */
using System;
using System.Xml.Serialization;

namespace Link.EFAM.Engine.InternalServices
{
    /// <summary>
    /// A user of the service.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class UserInfo
    {
        private string m_userID;
        private string m_userName;

        public string UserID
        {
            get
            {
                return m_userID;
            }
            set
            {
                m_userID = value;
            }
        }

        /// <summary>
        /// UserName is set separately from UserID, and either may be null if the response leaves it
        /// out.
        /// </summary>
        public string UserName
        {
            get
            {
                return m_userName;
            }
            set
            {
                m_userName = value;
            }
        }
    }
}
