/*
 * Represents one deleted file kept in a recycle-bin location, together with its original folder
 * and name, the deletion time and who deleted it. An item can be finished in one of two ways:
 * Delete removes the stored copy, and Restore moves it back to its original folder. Once either
 * succeeds, both methods throw ArgumentException on any further call. The stored copy is tracked
 * through a FileInfo; the original path is split into a directory and a file name at construction.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Permissions;

using Link.EFAM.Engine.Properties;

namespace Link.EFAM.Engine
{
    public class RecycleBinItem
    {
        private FileInfo m_internalFile;
        private String m_dirName;
        private String m_fileName;
        private String m_deletedBy;
        private DateTime m_deletedDate;

        private Boolean m_restored;
        private Boolean m_deleted;

        public String InternalFilePath
        {
            get
            {
                return m_internalFile.FullName;
            }
        }

        public String DirectoryName
        {
            get
            {
                return m_dirName;            
            }
        }

        public String Name
        {
            get 
            { 
                return m_fileName; 
            }
        }

        public DateTime DeletedDate
        {
            get
            {
                return m_deletedDate;
            }
        }

        public String DeletedBy
        {
            get
            {
                return m_deletedBy;
            }
        }

        public Boolean IsDeleted
        {
            get
            {
                return m_deleted;
            }
        }

        public Boolean IsRestored
        {
            get
            {
                return m_restored;
            }
        }

        public RecycleBinItem(String internalPath, String originalPath, DateTime deletedDate, String deletedBy)
        {
            if (internalPath == null)
            {
                throw new ArgumentNullException("internalPath");
            }

            if (originalPath == null)
            {
                throw new ArgumentNullException("originalPath");
            }

            m_internalFile = new FileInfo(internalPath);

            // For an original path of C:\Docs\a.txt, DirectoryName is C:\Docs and Name is a.txt.
            // Restore joins them again to build the target path.
            m_dirName = Path.GetDirectoryName(originalPath);
            m_fileName = Path.GetFileName(originalPath);
            m_deletedDate = deletedDate;
            // A null deletedBy is stored as an empty string, so DeletedBy does not return null.
            m_deletedBy = deletedBy != null ? deletedBy : String.Empty;
        }

        public void Delete()
        {
            // After a finished Delete or Restore, the stored file is gone from where this item
            // points, so the file-not-found message is reported.
            if (m_restored || m_deleted)
            {
                throw new ArgumentException(String.Format(Resources.Error_FileNotFound, m_internalFile.FullName));
            }

            try
            {
                // The read-only flag is cleared first, because FileInfo.Delete on a read-only file
                // throws UnauthorizedAccessException.
                m_internalFile.IsReadOnly = false;
                m_internalFile.Delete();
                m_deleted = true;
            }
            catch (FileNotFoundException)
            {
                // A missing stored file is reported with the same ArgumentException and message as
                // the state check above, so callers can handle both cases the same way.
                throw new ArgumentException(String.Format(Resources.Error_FileNotFound, m_internalFile.FullName));
            }
        }

        public void Restore()
        {
            if (m_restored || m_deleted)
            {
                throw new ArgumentException(String.Format(Resources.Error_FileNotFound, m_internalFile.FullName));
            }

            String absRestorePath = Path.Combine(m_dirName, m_fileName);
            Boolean restoreFileExisting = false;

            // The original folder is created again if it no longer exists, so MoveTo has a target
            // directory.
            if (!Directory.Exists(m_dirName))
            {
                Directory.CreateDirectory(m_dirName);
            }

            try
            {
                m_internalFile.IsReadOnly = false;
                // Set only after IsReadOnly has been cleared. An IOException thrown while clearing
                // the flag is rethrown as it is; one thrown by MoveTo is checked against the
                // target path.
                restoreFileExisting = true;
                m_internalFile.MoveTo(absRestorePath);
                m_restored = true;
            }
            catch (FileNotFoundException)
            {
                throw new ArgumentException(String.Format(Resources.Error_FileNotFound, m_internalFile.FullName));
            }
            catch (IOException e)
            {
                // If the move fails and a file already sits at the original path, the error
                // becomes a RecycleBinException naming that path; other IO errors propagate.
                // m_restored stays false, so Restore can be called again.
                if (restoreFileExisting && File.Exists(absRestorePath))
                {
                    throw new RecycleBinException(String.Format(Resources.Error_FileAlreadyExists, absRestorePath), e);
                }
                else
                {
                    throw e;
                }
            }
        }
    }
}
