// Stand-in for the user-mode operator of the file access minifilter driver (FltOptr64.dll).
// There is no driver here: it keeps what it is set and told, starts and stops the adapter's
// workers as the real operator does, and leaves the driver's part, sending file requests to
// the adapter, to a caller that reaches the active operator through Active.
using System;
using Link.EFAM.Core;

namespace Link.EFAM.Engine.Filter
{
    public class FacFilterOperator : IFacFilterOperator
    {
        private static FacFilterOperator m_active;

        private int m_threadCount;
        private int m_requestCount;
        private bool m_useRecycleBin;
        private bool m_allowSaveAs;
        private IFacFilterAdapter m_adapter;
        private bool m_connected;
        private bool m_activated;
        private bool m_msOfficeCacheSet;
        private string[] m_remotePaths = new string[0];
        private string[] m_temporaryPaths = new string[0];

        /// <summary>
        /// The operator whose filter is active, or null when none is.
        /// </summary>
        public static FacFilterOperator Active
        {
            get
            {
                return m_active;
            }
        }

        public int ThreadCount
        {
            get
            {
                return m_threadCount;
            }
            set
            {
                m_threadCount = value;
            }
        }

        public int RequestCount
        {
            get
            {
                return m_requestCount;
            }
            set
            {
                m_requestCount = value;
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

        public IFacFilterAdapter Adapter
        {
            get
            {
                return m_adapter;
            }
            set
            {
                m_adapter = value;
            }
        }

        public bool IsConnected
        {
            get
            {
                return m_connected;
            }
        }

        public bool IsActivated
        {
            get
            {
                return m_activated;
            }
        }

        public bool IsMsOfficeCacheSet
        {
            get
            {
                return m_msOfficeCacheSet;
            }
        }

        public string[] RemotePaths
        {
            get
            {
                return m_remotePaths;
            }
        }

        public string[] TemporaryPaths
        {
            get
            {
                return m_temporaryPaths;
            }
        }

        public void ConnectFilter()
        {
            m_connected = true;
        }

        public void DisconnectFilter()
        {
            bool wasActivated = m_activated;

            m_connected = false;
            m_activated = false;
            if (m_active == this)
                m_active = null;

            if (wasActivated)
                m_adapter.OnWorkersExited();
        }

        /// <summary>
        /// Refuses a null or empty path, as the driver does.
        /// </summary>
        public void SetRemotePaths(string[] paths)
        {
            if (paths == null)
                throw new ArgumentNullException("paths");

            foreach (string each in paths)
            {
                if (string.IsNullOrEmpty(each))
                    throw new ArgumentException("A remote path is null or empty.", "paths");
            }

            m_remotePaths = paths;
        }

        public void SetCacheDirectoryOfMsOffice()
        {
            m_msOfficeCacheSet = true;
        }

        public void SetTemporaryPaths(string[] paths)
        {
            if (paths == null)
                throw new ArgumentNullException("paths");

            m_temporaryPaths = paths;
        }

        /// <summary>
        /// Starts the workers, which register the running processes with the adapter.
        /// </summary>
        public void ActivateFilter()
        {
            if (!m_connected)
                throw new InvalidOperationException("The filter is not connected.");

            m_adapter.OnWorkersStarted();
            m_activated = true;
            m_active = this;
        }
    }
}
