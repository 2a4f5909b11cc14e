// Stand-in for the EFAM agent web service: its ten web methods, working on the data file and
// on the logs written since the server started. Names and parameters are the proxy's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Link.Core.Security.Cryptography;
using Link.EFAM.Engine.InternalServices;

namespace Link.EFAM.Stubs.Server
{
    public class AgentService
    {
        private ServerData m_data;
        private List<FileLog> m_logs = new List<FileLog>();
        private object m_syncObject = new object();

        // The same cipher and arguments as EFAMService, which decrypts what this encrypts.
        private SymmetricCryptographer m_crypto = new SymmetricCryptographer("<crypto-password>", "<crypto-salt>");

        public AgentService(ServerData data)
        {
            m_data = data;
        }

        /// <summary>
        /// Stores the log with the server's time, in a form DateTime.Parse reads.
        /// </summary>
        public void WriteLog(string userId, string src, string dest, string action, string ip)
        {
            FileLog log = new FileLog { UserID = userId, Src = src, Dest = dest, Action = action, IP = ip };
            log.Date = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);

            lock (m_syncObject)
                m_logs.Add(log);
        }

        public ShareDrive[] GetShareDriveList()
        {
            return m_data.ShareDrives.ToArray();
        }

        /// <summary>
        /// The user's drives, with login name and password encrypted; empty ones stay empty.
        /// </summary>
        public UserDrive[] GetUserDriveListByUserID(string userId)
        {
            List<UserDrive> drives = new List<UserDrive>();
            ServerUser user = FindUser(userId);

            if (user != null)
            {
                foreach (UserDrive each in user.Drives)
                {
                    drives.Add(new UserDrive
                    {
                        LoginUserID = m_crypto.Encrypt(each.LoginUserID ?? ""),
                        LoginUserPwd = m_crypto.Encrypt(each.LoginUserPwd ?? ""),
                        ManagedFolderPath = each.ManagedFolderPath,
                        ManagedFolderName = each.ManagedFolderName,
                        Connect = each.Connect
                    });
                }
            }

            return drives.ToArray();
        }

        /// <summary>
        /// Both arguments arrive encrypted. False for an unknown user.
        /// </summary>
        public bool ChangePwd(string userId, string password)
        {
            lock (m_syncObject)
            {
                ServerUser user = FindUser(m_crypto.Decrypt(userId ?? ""));

                if (user == null)
                    return false;

                user.Password = m_crypto.Decrypt(password ?? "");
                return true;
            }
        }

        /// <summary>
        /// Logs under the drive path, of the user, whose source file name holds fileName, of the
        /// action, dated from beginDate to endDate (whole days); an empty filter takes any.
        /// </summary>
        public FileLog[] GetFileLogList(string drivePath, string userId, string fileName, string action, string beginDate, string endDate)
        {
            List<FileLog> found = new List<FileLog>();

            lock (m_syncObject)
            {
                foreach (FileLog each in m_logs)
                {
                    DateTime date = DateTime.Parse(each.Date, CultureInfo.InvariantCulture).Date;

                    if ((IsAny(drivePath) || each.Src.StartsWith(drivePath, StringComparison.OrdinalIgnoreCase)) &&
                        (IsAny(userId) || each.UserID == userId) &&
                        (IsAny(fileName) || Path.GetFileName(each.Src).IndexOf(fileName, StringComparison.OrdinalIgnoreCase) >= 0) &&
                        (IsAny(action) || string.Equals(each.Action, action, StringComparison.OrdinalIgnoreCase)) &&
                        (IsAny(beginDate) || date >= DateTime.Parse(beginDate).Date) &&
                        (IsAny(endDate) || date <= DateTime.Parse(endDate).Date))
                    {
                        found.Add(each);
                    }
                }
            }

            return found.ToArray();
        }

        /// <summary>
        /// Empties the user's recycle bin: deletes the bin files of the user's DELETE logs and drops
        /// those logs.
        /// </summary>
        public void DeletePrivateRecyBinFile(string userId)
        {
            lock (m_syncObject)
            {
                m_logs.RemoveAll(delegate (FileLog each)
                {
                    if (each.UserID != userId || each.Action != "DELETE")
                        return false;

                    if (!IsAny(each.Dest) && File.Exists(each.Dest))
                        File.Delete(each.Dest);
                    return true;
                });
            }
        }

        public EFAMPermission[] GetPermissionListByUserID(string userId)
        {
            return m_data.Permissions.FindAll(delegate (EFAMPermission each) { return each.UserID == userId; }).ToArray();
        }

        public ServerProfile getServerProfile()
        {
            return m_data.Profile;
        }

        public string[] GetFolderSetValueList()
        {
            return m_data.FixedFolders.ToArray();
        }

        /// <summary>
        /// The managers of the folder, as users.
        /// </summary>
        public UserInfo[] GetManagerList(string path)
        {
            List<UserInfo> managers = new List<UserInfo>();

            foreach (ManagedFolder folder in m_data.ManagedFolders)
            {
                if (!string.Equals(folder.Path, path, StringComparison.OrdinalIgnoreCase))
                    continue;

                foreach (string each in folder.Managers)
                {
                    ServerUser user = FindUser(each);
                    managers.Add(new UserInfo { UserID = each, UserName = user != null ? user.UserName : "" });
                }
            }

            return managers.ToArray();
        }

        private ServerUser FindUser(string userId)
        {
            return m_data.Users.Find(delegate (ServerUser each) { return each.UserID == userId; });
        }

        private static bool IsAny(string filter)
        {
            return string.IsNullOrEmpty(filter);
        }
    }
}
