/*
 * Holds one row that GetFileLogList returns: the user, the source and destination paths, the
 * action, the IP address and the date, all kept as strings just as the service sends them. The
 * first five share their names with WriteLog's parameters, while Date has no counterpart there.
 */
using System;
using System.Xml.Serialization;

namespace Link.EFAM.Engine.InternalServices
{
    /// <summary>
    /// One reported action: who did what to which file, from where and when.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class FileLog
    {
        private string m_userID;
        private string m_src;
        private string m_dest;
        private string m_action;
        private string m_ip;
        private string m_date;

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

        public string Src
        {
            get
            {
                return m_src;
            }
            set
            {
                m_src = value;
            }
        }

        public string Dest
        {
            get
            {
                return m_dest;
            }
            set
            {
                m_dest = value;
            }
        }

        /// <summary>
        /// Action is plain text, not a FileAction, so no parsing happens on this side.
        /// </summary>
        public string Action
        {
            get
            {
                return m_action;
            }
            set
            {
                m_action = value;
            }
        }

        public string IP
        {
            get
            {
                return m_ip;
            }
            set
            {
                m_ip = value;
            }
        }

        /// <summary>
        /// Date stays text; turning it into a DateTime is left to the caller and depends on the
        /// format the server uses.
        /// </summary>
        public string Date
        {
            get
            {
                return m_date;
            }
            set
            {
                m_date = value;
            }
        }
    }
}
