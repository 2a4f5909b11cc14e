/*
 * Keeps a process-wide cache of ProcessInfo objects keyed by process id, along with a table that
 * tags known executables with a ProcessKind. GetProcessInfoManager returns the one shared instance
 * and fills the table on its first call. Get looks up an id and creates the entry on a miss,
 * Create builds, classifies and stores an entry, and Remove and Clear drop entries. Every access
 * to the cache dictionary in this class locks the dictionary's SyncRoot. The kind table is written
 * only during the first GetProcessInfoManager call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;

using Link.EFAM.Common;

namespace Link.EFAM.Engine
{
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal class ProcessInfoManager
    {
        /// <summary>
        /// A BooleanSwitch read from configuration under the name traceSwitch. When it is off,
        /// Create and Remove write no trace lines.
        /// </summary>
        private static BooleanSwitch m_tracing = new BooleanSwitch("traceSwitch", "Engine Module");

        private static ProcessInfoManager m_instance = null;

        private Dictionary<Int32, ProcessInfo> m_data;
        private ProcessKindDictionary m_kindDic;

        /// <summary>
        /// The SyncRoot of m_data. Get, Create, Remove and Clear each take this lock around their
        /// use of m_data.
        /// </summary>
        private Object m_syncObject;

        private ProcessInfoManager()
        {
            m_data = new Dictionary<Int32, ProcessInfo>(128);
            m_kindDic = new ProcessKindDictionary();
            m_syncObject = ((ICollection)m_data).SyncRoot;
        }

        /// <summary>
        /// Makes the single instance and fills the kind table on the first call. Later calls return
        /// the same instance. Calls run one at a time, so no caller gets the instance before its
        /// table is filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ProcessInfoManager GetProcessInfoManager()
        {
            if (m_instance == null)
            {
                m_instance = new ProcessInfoManager();

                // Twenty system executables map to ProcessKind.System. Executables not listed in
                // this table keep whatever Kind a new ProcessInfo starts with.
                m_instance.m_kindDic["alg.exe"] = ProcessKind.System;
                m_instance.m_kindDic["conime.exe"] = ProcessKind.System;
                m_instance.m_kindDic["ctfmon.exe"] = ProcessKind.System;
                m_instance.m_kindDic["audiodg.exe"] = ProcessKind.System;
                m_instance.m_kindDic["csrss.exe"] = ProcessKind.System;
                m_instance.m_kindDic["dwm.exe"] = ProcessKind.System;
                m_instance.m_kindDic["lsass.exe"] = ProcessKind.System;
                m_instance.m_kindDic["lsm.exe"] = ProcessKind.System;
                m_instance.m_kindDic["SearchIndexer.exe"] = ProcessKind.System;
                m_instance.m_kindDic["services.exe"] = ProcessKind.System;
                m_instance.m_kindDic["smss.exe"] = ProcessKind.System;
                m_instance.m_kindDic["spoolsv.exe"] = ProcessKind.System;
                m_instance.m_kindDic["svchost.exe"] = ProcessKind.System;
                m_instance.m_kindDic["rundll32.exe"] = ProcessKind.System;
                m_instance.m_kindDic["taskhost.exe"] = ProcessKind.System;
                m_instance.m_kindDic["wininit.exe"] = ProcessKind.System;
                m_instance.m_kindDic["winlogon.exe"] = ProcessKind.System;
                m_instance.m_kindDic["WmiPrvSE.exe"] = ProcessKind.System;
                m_instance.m_kindDic["wuauclt.exe"] = ProcessKind.System;
                m_instance.m_kindDic["WUDFHost.exe"] = ProcessKind.System;

                // explorer.exe and vsdvw.exe both map to Shell, and cmd.exe maps to CommandPrompt.
                m_instance.m_kindDic["explorer.exe"] = ProcessKind.Shell;
                m_instance.m_kindDic["cmd.exe"] = ProcessKind.CommandPrompt;

                // Three executables map to ProcessKind.MSOffice.
                m_instance.m_kindDic["excel.exe"] = ProcessKind.MSOffice;
                m_instance.m_kindDic["powerpnt.exe"] = ProcessKind.MSOffice;
                m_instance.m_kindDic["winword.exe"] = ProcessKind.MSOffice;

                m_instance.m_kindDic["vsdvw.exe"] = ProcessKind.Shell;
            }

            return m_instance;
        }

        public ProcessInfo Create(Int32 processId)
        {
            // The ProcessInfo is built and classified outside the lock; only the store into m_data
            // is locked.
            ProcessInfo newProcessInfo = new ProcessInfo(processId);

            ProcessKind kind;
            // The table key is the entry's OriginalFilename. A miss leaves Kind unchanged.
            if (m_kindDic.TryGetValue(newProcessInfo.OriginalFilename, out kind))
            {
                newProcessInfo.Kind = kind;
            }

            lock (m_syncObject)
            {
                // The indexer overwrites any entry already stored for this id, so calling Create
                // for a cached id replaces that entry.
                m_data[processId] = newProcessInfo;
            }

            if (m_tracing.Enabled)
            {
                Trace.WriteLine(String.Format("[EFAM] {0} [{1}] process is added.", newProcessInfo, newProcessInfo.Kind));
            }

            return newProcessInfo;
        }

        /// <summary>
        /// Returns the stored entry or creates one. If the process is gone (ArgumentException) or
        /// exits while it is read (InvalidOperationException), the method returns null, so callers
        /// must check for null.
        /// </summary>
        public ProcessInfo Get(Int32 processId)
        {
            ProcessInfo processInfo = null;
            Boolean success = false;

            try
            {
                lock (m_syncObject)
                {
                    success = m_data.TryGetValue(processId, out processInfo);
                }

                if (!success)
                {
                    // On a miss, the new entry is stored by Create and returned, so the next Get
                    // for this id is served from the cache.
                    processInfo = Create(processId);
                }
            }
            catch (ArgumentException)
            {
                //NOTE :: Remains exception in case of source collection is changing.
            }
            catch (InvalidOperationException)
            {
            }

            return processInfo;
        }

        public void Remove(Int32 processId)
        {
            ProcessInfo removeTarget = null;

            lock (m_syncObject)
            {
                // The entry is fetched only when tracing is on, and only to name it in the log.
                if (m_tracing.Enabled && m_data.TryGetValue(processId, out removeTarget))
                {
                    Trace.WriteLine(String.Format("[EFAM] {0} process is removed.", removeTarget));
                }

                // Removing an id that is not cached has no effect.
                m_data.Remove(processId);
            }
        }

        public void Clear()
        {
            lock (m_syncObject)
            {
                m_data.Clear();
            }
        }
    }
}
