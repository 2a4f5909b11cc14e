/*
 * Runs one pass of the agent and driver flow against a server whose URL and user id come from the
 * command line. It loads the profile, the policy and the fixed folders from the server, lists the
 * shares and drives, and activates the filter on the shares. Then it creates, renames and deletes
 * a file under the first share, reporting each step to the adapter, and prints the rights it is
 * asked about. It ends by searching today's server logs, restoring each recycle bin item and
 * deactivating the filter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Link.Core.Net;
using Link.EFAM.Common;
using Link.EFAM.Core;
using Link.EFAM.Engine;
using Link.EFAM.Engine.Filter;
using Link.EFAM.Engine.InternalServices;
using Link.EFAM.Engine.Services;
using Link.EFAM.Security;

namespace Link.EFAM.Example
{
    /// <summary>
    /// Does the agent's part (settings and policy from the server, the filter activated) and the
    /// driver's part (file requests sent to the operator's adapter) against the server stand-in:
    ///     mono EFAMExample.exe http://127.0.0.1:8090/ alice
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Credential credential = new Credential { ServerUrl = new Uri(args[0]), UserId = args[1] };
            EFAMService service = new EFAMService(credential);
            // The profile's recycle-bin and save-as flags are put on the credential before the
            // credential is handed to FileAccessControl below.
            ServerProfile profile = service.GetAgentProfile();
            credential.UseRecycleBin = profile.UseRecycleBin;
            credential.AllowSaveAs = profile.AllowSaveAs;
            // AccessManager answers from the policy given here; a path with no rule on it or on
            // any ancestor gets NoAccess, so rights asked before this call would be none.
            AccessManager.GetManager().SetPolicy(service.GetSecurityPolicy(), service.GetFixedFolders());

            // At least one share is needed, since shares[0] is read below.
            string[] shares = service.GetNetworkShareNames();
            Console.WriteLine("Shares: " + string.Join(", ", shares));
            foreach (SharedDrive drive in service.GetSharedDrives())
                Console.WriteLine("Drive {0} -> {1} ({2}, user {3})", drive.DriveName, drive.ShareName, drive.VolumeLabel, drive.UserName);

            FileAccessControl control = new FileAccessControl(credential);
            // FacFilterOperator.Active is set only while an operator's filter is active, so the
            // adapter below can be read only after this call.
            control.Activate(new List<string>(shares));
            Console.WriteLine("Filter active.");

            // The driver's part: the current process asks and reports, as a program on the share would.
            IFacFilterAdapter adapter = FacFilterOperator.Active.Adapter;
            // The current process's id is sent with each request, so the adapter treats this
            // program as the process doing the file work.
            int processId = Process.GetCurrentProcess().Id;
            string folder = Path.Combine(shares[0], "team");
            string file = Path.Combine(folder, "report.txt");
            string renamed = Path.Combine(folder, "summary.txt");
            // A fresh GUID in "N" form (32 hex digits, no hyphens) names the bin file, so repeated
            // runs don't collide in the bin folder.
            string bin = Path.Combine(Path.GetTempPath(), "efam-recycle", Guid.NewGuid().ToString("N"));

            // These are asked before the folder and file exist; the second argument says whether
            // the path is a folder.
            Console.WriteLine("Folder {0}: {1}", folder, adapter.GetPermissions(processId, folder, true));
            Console.WriteLine("File {0}: {1}", file, adapter.GetPermissions(processId, file, false));

            Directory.CreateDirectory(folder);
            // This removes a summary.txt left by an earlier run, because File.Move throws when its
            // destination exists.
            File.Delete(renamed);
            File.WriteAllText(file, "quarterly figures");
            // The Create report goes after the file is written, with an empty destination.
            adapter.WriteLog(processId, file, "", FileAction.Create);
            // Asked again after the Create report, for comparison with the answer for the same
            // file above.
            Console.WriteLine("Created {0}; the creator may now: {1}", file, adapter.GetPermissions(processId, file, false));

            File.Move(file, renamed);
            // The Rename report gives the old full path and only the new file name as its
            // destination.
            adapter.WriteLog(processId, file, Path.GetFileName(renamed), FileAction.Rename);
            Console.WriteLine("Renamed to " + renamed);

            // With the recycle bin on, the driver moves a deleted file into the bin first.
            Directory.CreateDirectory(Path.GetDirectoryName(bin));
            File.Move(renamed, bin);
            // The Delete report carries the bin path as its destination; the server's empty-bin
            // method deletes the file named by a DELETE log's destination.
            adapter.WriteLog(processId, renamed, bin, FileAction.Delete);
            Console.WriteLine("Deleted {0} into the recycle bin", renamed);

            // The same day is passed as both date bounds of the search, and the server compares
            // whole days.
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            foreach (FileLog log in service.SearchLog("", "", today, today))
                Console.WriteLine("Log {0} {1} {2} {3} -> {4} from {5}", log.Date, log.UserID, log.Action, log.Src, log.Dest, log.IP);

            foreach (RecycleBinItem item in service.GetRecycleBinItems())
            {
                Console.WriteLine("Recycle bin: {0} from {1}, deleted {2}", item.Name, item.DirectoryName, item.DeletedDate);
                // The path printed next is built from the item's DirectoryName and Name.
                item.Restore();
                Console.WriteLine("Restored " + Path.Combine(item.DirectoryName, item.Name));
            }

            control.Deactivate();
            Console.WriteLine("Filter inactive.");
        }
    }
}
