/*
 * Carries one permission record from GetPermissionListByUserID: the folder path, the user it
 * applies to, eight Can flags and two flags about inheritance. XmlSerializer fills the record
 * through its public properties, so each property needs both a getter and a setter, and each
 * property's name is its XML element name. No field is checked, and an element missing from the
 * response leaves its field null or false.
 */
using System;
using System.Xml.Serialization;

namespace Link.EFAM.Engine.InternalServices
{
    /// <summary>
    /// The rights one user has on one folder, with how they pass to the folders below.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class EFAMPermission
    {
        private string m_drivePath;
        private string m_userID;
        private bool m_canRead;
        private bool m_canWrite;
        private bool m_canCopy;
        private bool m_canList;
        private bool m_canCreateFolder;
        private bool m_canDelete;
        private bool m_canRename;
        private bool m_canMove;
        private bool m_canNotInherit;
        private bool m_canNotPropagate;

        /// <summary>
        /// If a property is renamed, it no longer matches its element in the response, and its
        /// field stays at the default.
        /// </summary>
        public string DrivePath
        {
            get
            {
                return m_drivePath;
            }
            set
            {
                m_drivePath = value;
            }
        }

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
        /// Each Can flag arrives as its own value; CanWrite true with CanRead false comes through
        /// exactly as sent.
        /// </summary>
        public bool CanRead
        {
            get
            {
                return m_canRead;
            }
            set
            {
                m_canRead = value;
            }
        }

        public bool CanWrite
        {
            get
            {
                return m_canWrite;
            }
            set
            {
                m_canWrite = value;
            }
        }

        public bool CanCopy
        {
            get
            {
                return m_canCopy;
            }
            set
            {
                m_canCopy = value;
            }
        }

        public bool CanList
        {
            get
            {
                return m_canList;
            }
            set
            {
                m_canList = value;
            }
        }

        public bool CanCreateFolder
        {
            get
            {
                return m_canCreateFolder;
            }
            set
            {
                m_canCreateFolder = value;
            }
        }

        public bool CanDelete
        {
            get
            {
                return m_canDelete;
            }
            set
            {
                m_canDelete = value;
            }
        }

        public bool CanRename
        {
            get
            {
                return m_canRename;
            }
            set
            {
                m_canRename = value;
            }
        }

        public bool CanMove
        {
            get
            {
                return m_canMove;
            }
            set
            {
                m_canMove = value;
            }
        }

        public bool CanNotInherit
        {
            get
            {
                return m_canNotInherit;
            }
            set
            {
                m_canNotInherit = value;
            }
        }

        /// <summary>
        /// A record that leaves out CanNotInherit or CanNotPropagate reads as false for that flag.
        /// </summary>
        public bool CanNotPropagate
        {
            get
            {
                return m_canNotPropagate;
            }
            set
            {
                m_canNotPropagate = value;
            }
        }
    }
}
