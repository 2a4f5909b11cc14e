/*
 * Carries out the user's requests against the agent web service: share and drive lists, password
 * change, recycle-bin items and delete logging, permissions turned into an access-control policy,
 * log search, and profile and folder queries. The constructor takes a Credential and creates the
 * SOAP proxy from its server URL. It also creates a symmetric cryptographer for drive logins and
 * password changes, and reads the machine's IP address once for later log writes. Most methods
 * pass the credential's UserId to one web method and return or reshape the answer; no method keeps
 * results between calls.
 */
using System;
using System.Collections.Generic;

using Link.Core.Net;
using Link.Core.Security.Cryptography;
using Link.EFAM.Engine.InternalServices;
using Link.EFAM.Core;
using Link.EFAM.Security;
using Link.EFAM.Security.Principal;
using Link.EFAM.Security.AccessControl;

namespace Link.EFAM.Engine.Services
{
    public class EFAMService
    {
        private Credential m_credential;
        private EFAMAgentWebService m_webService;
        private SymmetricCryptographer m_crypto;
        private String m_ipAddr;

        public EFAMService(Credential credential)
        {
            if (credential == null)
            {
                throw new ArgumentNullException("credential");
            }

            m_credential = credential;
            m_webService = WSClientProxyFactory.CreateAgentWSClientProxy(credential.ServerUrl);
            m_crypto = new SymmetricCryptographer("<crypto-password>", "<crypto-salt>");
            // Read once here, so WriteDeleteLogForRecycleBin keeps sending this address even if
            // the machine's address changes later.
            m_ipAddr = NetworkUtility.GetIPAddress();
        }

        public String[] GetNetworkShareNames()
        {
            List<String> shareNames = new List<String>();
            ShareDrive[] drives = null;

            drives = m_webService.GetShareDriveList();

            foreach (ShareDrive each in drives)
            {
                // Each ShareDrivePath is copied in server order; duplicates are not removed.
                shareNames.Add(each.ShareDrivePath);
            }

            return shareNames.ToArray();
        }

        public List<SharedDrive> GetSharedDrives()
        {
            // Keyed by drive name and share name joined with a dollar sign, compared without
            // regard to case. The first drive seen for a pair is kept and later ones are dropped.
            // Example: two entries with DriveName "*" and the same share name give one key and one
            // SharedDrive.
            Dictionary<String, SharedDrive> sharedDriveDictionary = new Dictionary<string, SharedDrive>(StringComparer.OrdinalIgnoreCase);
            SharedDrive sharedDrive = null;
            UserDrive[] drives = null;
            String userName = null;
            String password = null;
            String lookupKey = null;

            drives = m_webService.GetUserDriveListByUserID(m_credential.UserId);

            foreach (UserDrive each in drives)
            {
                // The login name and password arrive encrypted. If the decrypted name is empty,
                // the drive gets no credentials and the decrypted password is not used.
                userName = m_crypto.Decrypt(each.LoginUserID);
                password = m_crypto.Decrypt(each.LoginUserPwd);
                sharedDrive = new SharedDrive(each.ManagedFolderPath);

                if (userName.Length > 0)
                {
                    sharedDrive.UserName = userName;
                    sharedDrive.Password = password;
                }

                // Entries marked Connect get the drive name "*", a non-fixed drive name and the
                // folder name as volume label. Other entries keep what the SharedDrive constructor
                // set.
                if (each.Connect)
                {
                    sharedDrive.DriveName = "*";
                    sharedDrive.IsFixedDriveName = false;
                    sharedDrive.VolumeLabel = each.ManagedFolderName;
                }

                lookupKey = sharedDrive.DriveName + "$" + sharedDrive.ShareName;

                if (!sharedDriveDictionary.ContainsKey(lookupKey))
                {
                    sharedDriveDictionary.Add(lookupKey, sharedDrive);
                }
            }

            // The order follows the dictionary's enumeration, which is not guaranteed to match the
            // order of the server list.
            return new List<SharedDrive>(sharedDriveDictionary.Values);
        }

        public Boolean ChangeUserPassword(String newPassword)
        {
            if (newPassword == null)
            {
                throw new ArgumentNullException("newPassword");
            }

            // Both the user id and the new password are encrypted before sending. The Boolean
            // returned is the server's answer.
            return m_webService.ChangePwd(m_crypto.Encrypt(m_credential.UserId), m_crypto.Encrypt(newPassword));
        }

        public List<RecycleBinItem> GetRecycleBinItems()
        {
            List<RecycleBinItem> recycleItems = new List<RecycleBinItem>();
            RecycleBinItem recycleItem = null;
            FileLog[] deleteLogs = null;
            String userId = m_credential.UserId;

            // Asks for log entries with this user id and the action DELETE, passing empty strings
            // for the other arguments.
            deleteLogs = m_webService.GetFileLogList("", userId, "", "DELETE", "", "");

            foreach (FileLog each in deleteLogs)
            {
                // Only log entries whose Dest file still exists become items, with Dest as the
                // stored copy and Src as the original path. An entry whose Date fails to parse, or
                // whose constructor throws, is skipped without notice.
                if (System.IO.File.Exists(each.Dest))
                {
                    try
                    {
                        recycleItem = new RecycleBinItem(each.Dest, each.Src, DateTime.Parse(each.Date), userId);
                        recycleItems.Add(recycleItem);
                    }
                    catch
                    {
                    }
                }
            }

            return recycleItems;
        }

        public void WriteDeleteLogForRecycleBin(String path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (path.Trim().Length == 0)
            {
                throw new ArgumentException(Properties.Resources.Argument_WhiteSpaceString, "path");
            }

            // Writes a DELETE entry with the path, an empty second path and the IP address read in
            // the constructor.
            m_webService.WriteLog(m_credential.UserId, path, String.Empty, "DELETE", m_ipAddr);
        }

        public void EmptyRecycleBinByUser()
        {
            m_webService.DeletePrivateRecyBinFile(m_credential.UserId);
        }

        public EFAMPermission[] GetAccessRules()
        {
            return m_webService.GetPermissionListByUserID(m_credential.UserId);
        }

        /// <summary>
        /// Builds one DirectorySecurity per DrivePath; it is created the first time that path
        /// appears and reused afterwards. Each permission record becomes a FileSystemAccessRule
        /// whose rights are the OR of the flags the record allows. Example: a record with only
        /// CanRead and CanList gives Read | ListDirectory, and a record with no flags set gives
        /// rights of 0.
        /// </summary>
        public AccessControlPolicy GetSecurityPolicy()
        {
            AccessControlPolicy policy = new AccessControlPolicy();
            DirectorySecurity accessControl = null;
            FileSystemAccessRule accessRule = null;
            FileSystemRights fileSystemRights;
            EFAMPermission[] permissions = null;

            permissions = m_webService.GetPermissionListByUserID(m_credential.UserId);

            foreach (EFAMPermission each in permissions)
            {
                accessControl = policy.GetAccessControl(each.DrivePath);

                if (accessControl is null)
                {
                    accessControl = new DirectorySecurity();
                    policy.SetAccessControl(each.DrivePath, accessControl);
                }

                fileSystemRights = (FileSystemRights)0;

                if (each.CanRead)
                {
                    fileSystemRights |= FileSystemRights.Read;
                }

                if (each.CanWrite)
                {
                    fileSystemRights |= FileSystemRights.Write;
                }

                if (each.CanCopy)
                {
                    fileSystemRights |= FileSystemRights.Copy;
                }

                if (each.CanList)
                {
                    fileSystemRights |= FileSystemRights.ListDirectory;
                }

                if (each.CanCreateFolder)
                {
                    fileSystemRights |= FileSystemRights.CreateDirectories;
                }

                if (each.CanDelete)
                {
                    fileSystemRights |= FileSystemRights.Delete;
                }

                if (each.CanRename)
                {
                    fileSystemRights |= FileSystemRights.Rename;
                }

                if (each.CanMove)
                {
                    fileSystemRights |= FileSystemRights.Move;
                }

                // The account comes from the record's own UserID, and the two inheritance flags
                // are passed through unchanged.
                accessRule = new FileSystemAccessRule(new Account(each.UserID), fileSystemRights, each.CanNotInherit, each.CanNotPropagate);
                accessControl.SetAccessRule(accessRule);
            }

            return policy;
        }

        public FileLog[] SearchLog(String fileName, String action, String beginDate, String endDate)
        {
            // Null arguments become empty strings and the rest are trimmed before the call.
            fileName = fileName is null ? String.Empty : fileName.Trim();
            action = action is null ? String.Empty : action.Trim();
            beginDate = beginDate is null ? String.Empty : beginDate.Trim();
            endDate = endDate is null ? String.Empty : endDate.Trim();

            return m_webService.GetFileLogList("", m_credential.UserId, fileName, action, beginDate, endDate);
        }

        public ServerProfile GetAgentProfile()
        {
            return m_webService.getServerProfile();
        }

        public String[] GetFixedFolders()
        {
            return m_webService.GetFolderSetValueList();
        }

        public UserInfo[] GetManagerList(String path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            return m_webService.GetManagerList(path);
        }
    }
}
