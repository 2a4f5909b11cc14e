/*
 * Wraps a single path, one for each element of the array that GetShareDriveList returns.
 */
using System;
using System.Xml.Serialization;

namespace Link.EFAM.Engine.InternalServices
{
    /// <summary>
    /// A share that the filter watches.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class ShareDrive
    {
        private string m_shareDrivePath;

        /// <summary>
        /// The path stays null when the response leaves the element out.
        /// </summary>
        public string ShareDrivePath
        {
            get
            {
                return m_shareDrivePath;
            }
            set
            {
                m_shareDrivePath = value;
            }
        }
    }
}
