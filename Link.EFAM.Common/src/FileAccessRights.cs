/*
 * Holds eight separate yes-or-no rights for one process on one file or folder, each a plain field
 * behind a get/set property with no checks between them, so Write can be granted without Read.
 * Clone gives a caller its own copy to change, and ToString lists the granted rights by name.
 */
using System;
using System.Collections.Generic;

namespace Link.EFAM.Common
{
    /// <summary>
    /// The rights a process has on a file or folder; every right is denied when new.
    /// </summary>
    public sealed class FileAccessRights
    {
        /// <summary>
        /// ToString names the granted rights in the same order as these fields.
        /// </summary>
        private bool m_allowRead;
        private bool m_allowWrite;
        private bool m_allowCopyFiles;
        private bool m_allowListDirectory;
        private bool m_allowCreateDirectories;
        private bool m_allowDelete;
        private bool m_allowRename;
        private bool m_allowMove;

        public bool AllowRead
        {
            get
            {
                return m_allowRead;
            }
            set
            {
                m_allowRead = value;
            }
        }

        public bool AllowWrite
        {
            get
            {
                return m_allowWrite;
            }
            set
            {
                m_allowWrite = value;
            }
        }

        public bool AllowCopyFiles
        {
            get
            {
                return m_allowCopyFiles;
            }
            set
            {
                m_allowCopyFiles = value;
            }
        }

        public bool AllowListDirectory
        {
            get
            {
                return m_allowListDirectory;
            }
            set
            {
                m_allowListDirectory = value;
            }
        }

        public bool AllowCreateDirectories
        {
            get
            {
                return m_allowCreateDirectories;
            }
            set
            {
                m_allowCreateDirectories = value;
            }
        }

        public bool AllowDelete
        {
            get
            {
                return m_allowDelete;
            }
            set
            {
                m_allowDelete = value;
            }
        }

        public bool AllowRename
        {
            get
            {
                return m_allowRename;
            }
            set
            {
                m_allowRename = value;
            }
        }

        /// <summary>
        /// AllowMove stands apart from AllowRename and AllowDelete; granting one grants nothing
        /// else.
        /// </summary>
        public bool AllowMove
        {
            get
            {
                return m_allowMove;
            }
            set
            {
                m_allowMove = value;
            }
        }

        /// <summary>
        /// Returns a separate object with the same rights, so a change to it leaves this one as it is.
        /// </summary>
        public FileAccessRights Clone()
        {
            // MemberwiseClone copies each field, and since all eight are bool, the copy shares no
            // state with the original.
            return (FileAccessRights)MemberwiseClone();
        }

        /// <summary>
        /// Names the granted rights, e.g. "Read, Write"; "None" when nothing is granted.
        /// </summary>
        public override string ToString()
        {
            // Each granted right adds its name in a fixed order; for example, with only Read and
            // Delete set, the result is "Read, Delete".
            List<string> names = new List<string>();

            if (m_allowRead) names.Add("Read");
            if (m_allowWrite) names.Add("Write");
            if (m_allowCopyFiles) names.Add("CopyFiles");
            if (m_allowListDirectory) names.Add("ListDirectory");
            if (m_allowCreateDirectories) names.Add("CreateDirectories");
            if (m_allowDelete) names.Add("Delete");
            if (m_allowRename) names.Add("Rename");
            if (m_allowMove) names.Add("Move");

            // ToArray fits the string-array overload of string.Join; when no right is granted the
            // list is empty, and "None" is returned rather than an empty string.
            return names.Count == 0 ? "None" : string.Join(", ", names.ToArray());
        }
    }
}
