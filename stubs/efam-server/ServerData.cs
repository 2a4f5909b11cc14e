// Stand-in for the EFAM agent web service: the layout of its data file (data.xml), which holds
// what the real service keeps in its database. It reuses the proxy's own data types.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Link.EFAM.Engine.InternalServices;

namespace Link.EFAM.Stubs.Server
{
    [XmlRoot(Namespace = EFAMAgentWebService.Namespace)]
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class ServerData
    {
        [XmlArrayItem("User")]
        public List<ServerUser> Users = new List<ServerUser>();

        public List<ShareDrive> ShareDrives = new List<ShareDrive>();

        public List<EFAMPermission> Permissions = new List<EFAMPermission>();

        [XmlArrayItem("Folder")]
        public List<string> FixedFolders = new List<string>();

        public List<ManagedFolder> ManagedFolders = new List<ManagedFolder>();

        public ServerProfile Profile = new ServerProfile();

        public static ServerData Load(string path)
        {
            using (Stream stream = File.OpenRead(path))
                return (ServerData)new XmlSerializer(typeof(ServerData)).Deserialize(stream);
        }
    }

    /// <summary>
    /// A user with the password to check and the network drives handed to the user, whose login
    /// name and password are kept in plain text here and encrypted when sent.
    /// </summary>
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class ServerUser
    {
        [XmlAttribute]
        public string UserID;

        [XmlAttribute]
        public string UserName;

        [XmlAttribute]
        public string Password;

        public List<UserDrive> Drives = new List<UserDrive>();
    }

    /// <summary>
    /// A folder and the user ids of its managers.
    /// </summary>
    [XmlType(Namespace = EFAMAgentWebService.Namespace)]
    public class ManagedFolder
    {
        [XmlAttribute]
        public string Path;

        [XmlElement("Manager")]
        public List<string> Managers = new List<string>();
    }
}
