/*
 * Pairs a required file path with a set of access rights, substituting a newly constructed rights
 * object when none is given, and formats both for display.
 */
using System;
using System.Security.Permissions;

namespace Link.EFAM.Common
{
    public sealed class FileAccessRule
    {
        private string m_path;
        private FileAccessRights m_fileRights;

        public string Path
        {
            get
            {
                return m_path;
            }
        }

        public FileAccessRights AccessRights
        {
            get
            {
                return m_fileRights;
            }
            set
            {
                // Null becomes a new FileAccessRights instance, so AccessRights never returns null
                // once constructed.
                m_fileRights = value != null ? value : new FileAccessRights();
            }
        }

        public FileAccessRule(string path)
            :
            this(path, null)
        {
        }

        public FileAccessRule(string path, FileAccessRights fileRights)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            m_path = path;
            // Assigning through the property rather than the field applies the null substitution,
            // which gives the one-argument constructor its rights object.
            this.AccessRights = fileRights;
        }

        public override string ToString()
        {
            return string.Format("Path: {0}  {1}", m_path, m_fileRights);
        }

    }
        
}
