using System;
using Link.EFAM.Common;

namespace Link.EFAM.Core
{
    /// <summary>
    /// A process the filter saw start; the adapter answers with its kind.
    /// </summary>
    public class ProcessCreatedEventArgs : EventArgs
    {
        private int m_processId;
        private ProcessKind m_kind;

        public ProcessCreatedEventArgs(int processId)
        {
            m_processId = processId;
        }

        public int ProcessId
        {
            get
            {
                return m_processId;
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
                m_kind = value;
            }
        }
    }
}
