using Link.EFAM.Common;

namespace Link.EFAM.Core
{
    /// <summary>
    /// What the filter operator asks of the engine while the filter runs.
    /// </summary>
    public interface IFacFilterAdapter
    {
        FileAccessRights GetPermissions(int processId, string path, bool isDir);

        ProcessKind GetProcessKind(int processId);

        void OnProcessCreated(ProcessCreatedEventArgs e);

        void OnWorkersStarted();

        void OnWorkersExited();

        void WriteLog(int processId, string path, string newPath, FileAction action);
    }
}
