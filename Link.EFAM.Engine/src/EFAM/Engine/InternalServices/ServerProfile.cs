/*
 * Holds the two settings that getServerProfile returns, filled by XmlSerializer through the public
 * properties; each is false when the response leaves it out.
 */
using System;
using System.Xml.Serialization;

namespace Link.EFAM.Engine.InternalServices
{
    /// <summary>
    /// The agent settings that the server hands out.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class ServerProfile
    {
        /// <summary>
        /// Credential and IFacFilterOperator also carry these two flags under the same names.
        /// </summary>
        private bool m_useRecycleBin;
        private bool m_allowSaveAs;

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
