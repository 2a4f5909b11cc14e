/*
 * Holds what the engine knows about one running process: its id, executable path and names, its
 * kind, and the files it created. The constructor opens the process, subscribes to its exit and
 * resolves the names once. After exit the handle is closed, HasExited becomes true and the
 * created-file list is emptied before ProcessExited fires.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security;

namespace Link.EFAM.Engine
{
    using Link.SELBERIX.Collections.Generic;
    using Link.SELBERIX.Win32;
    using Link.EFAM.Common;

    public class ProcessInfo
    {
        public int ProcessId
        {
            get
            {
                return m_processId;
            }
        }

        public string ExecutablePath
        {
            get
            {
                return m_filePath;
            }
        }

        public string FileName
        {
            get
            {
                return m_fileName;
            }
        }

        public string OriginalFilename
        {
            get
            {
                return m_orgFileName;
            }
        }

        public bool HasExited
        {
            get
            {
                return m_exited;
            }
        }

        public ProcessKind Kind
        {
            get
            {
                return m_kind;
            }

            set
            {
                // Every value that ProcessKind defines is accepted.
                if (!Enum.IsDefined(typeof(ProcessKind), value))
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(ProcessKind));

                m_kind = value;
            }
        }

        public CreatedFileCollection CreatedFiles
        {
            get
            {
                return m_createdFileColl;
            }
        }


        public event EventHandler ProcessExited;


		/// <summary>
		/// Stays empty when the path can't be read and for process ids 0 and 4, since SetAll
		/// returns before setting it for them.
		/// </summary>
		private string m_filePath = string.Empty;
        
        /// <summary>
        /// Throws if no process has this id. A failure to enable exit events is ignored, so such a
        /// process is still described but is never marked exited.
        /// </summary>
        public ProcessInfo( int processId )
        {
            m_createdFileColl = new CreatedFileCollection();

            m_process = Process.GetProcessById(processId);
            try
            {
                m_process.EnableRaisingEvents = true;
                m_process.Exited += new EventHandler(Process_Exited);
            }
            catch
            {
            }

            SetAll();
        }

        /// <summary>
        /// Releases the process handle if the object is collected without the process having
        /// exited.
        /// </summary>
        ~ProcessInfo()
        {
            if (m_process != null)
                m_process.Close();
        }

        private void SetAll()
        {
            m_processId = m_process.Id;
            if (m_processId == 0 || m_processId == 4) // System Idle or System
            {
                // Process 0 gets an empty file name; process 4 keeps its process name.
                m_fileName = (m_processId == 0) ? string.Empty : m_process.ProcessName;
                m_orgFileName = m_fileName;
                m_kind = ProcessKind.IdleOrSystem;
                
                return;
            }

            string executablePath = null;
            string orgFileName = null;

            try
            {
                // Any failure here leaves both values null, and the code below falls back to the
                // process name.
                executablePath = WindowsUtility.GetExecutablePath(m_process.Handle);
                orgFileName = FileVersionInfo.GetVersionInfo(executablePath).OriginalFilename;
            }
            catch
            {
            }

            m_filePath = executablePath != null ? executablePath : string.Empty;
            // ProcessName has no extension, so the fallback name differs in form from one read
            // from the path.
            m_fileName = ( executablePath != null ) ? Path.GetFileName(executablePath) : m_process.ProcessName;
            if( orgFileName == null )
            {
                m_orgFileName = m_fileName;
                return;
            }
            
            int index = 0;

            // Removes the last ".MUI" in any letter case, e.g. "notepad.exe.mui" gives index 11
            // and becomes "notepad.exe".
            index = orgFileName.LastIndexOf(".MUI", StringComparison.CurrentCultureIgnoreCase);
            m_orgFileName = (index == -1) ? orgFileName : orgFileName.Remove(index, 4);
			

        }

        /// <summary>
        /// Clears the created files so later permission checks grant nothing extra for them, then
        /// forwards the exit to subscribers.
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            m_process.Close();
            m_exited = true;
            m_createdFileColl.Clear();

            if (ProcessExited != null)
                ProcessExited(this, e);
        }

        public override string ToString()
        {
            // E.g. "notepad.exe (PID 1234)".
            return string.Format("{0} (PID {1})", m_fileName, m_processId);
        }

        private Process m_process;
        private ProcessKind m_kind;
        private int m_processId;
        private string m_fileName;
        private string m_orgFileName;
        private bool m_exited;
        private CreatedFileCollection m_createdFileColl;

        
        /// <summary>
        /// Lower-cased paths of files the process created, added, renamed and removed by
        /// FacFilterAdapter.WriteLog.
        /// </summary>
        public class CreatedFileCollection : SynchronizedCollection<string>
        {
            public CreatedFileCollection() : base()
            {
            }
        }
    }
}
