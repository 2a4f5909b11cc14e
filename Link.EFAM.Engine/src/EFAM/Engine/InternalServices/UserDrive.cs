/*
 * Holds one entry of GetUserDriveListByUserID: a login name and password, the managed folder's
 * path and name, and a Connect flag, all filled by XmlSerializer through the public properties.
 */
using System;
using System.Xml.Serialization;

namespace Link.EFAM.Engine.InternalServices
{
    /// <summary>
    /// A network drive of a user; the login name and password arrive encrypted.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class UserDrive
    {
        /// <summary>
        /// LoginUserID and LoginUserPwd are stored exactly as received; nothing in this class
        /// decrypts them.
        /// </summary>
        private string m_loginUserID;
        private string m_loginUserPwd;
        private string m_managedFolderPath;
        private string m_managedFolderName;
        private bool m_connect;

        public string LoginUserID
        {
            get
            {
                return m_loginUserID;
            }
            set
            {
                m_loginUserID = value;
            }
        }

        public string LoginUserPwd
        {
            get
            {
                return m_loginUserPwd;
            }
            set
            {
                m_loginUserPwd = value;
            }
        }

        public string ManagedFolderPath
        {
            get
            {
                return m_managedFolderPath;
            }
            set
            {
                m_managedFolderPath = value;
            }
        }

        /// <summary>
        /// ManagedFolderName is separate text from ManagedFolderPath and is not derived from it
        /// here.
        /// </summary>
        public string ManagedFolderName
        {
            get
            {
                return m_managedFolderName;
            }
            set
            {
                m_managedFolderName = value;
            }
        }

        /// <summary>
        /// Connect is false when the response leaves it out.
        /// </summary>
        public bool Connect
        {
            get
            {
                return m_connect;
            }
            set
            {
                m_connect = value;
            }
        }
    }
}
