/*
 * Checks what EFAMService, built on one user's credential, reads from the fixture server: share
 * names, fixed folders, profile, managers, drives, security policy, and a password change. The
 * expected values are those in data.xml, so editing that file means editing these assertions. The
 * password fact changes the data that the class's fixture shares.
 */
using System;
using System.IO;
using System.Linq;
using Link.EFAM.Engine;
using Link.EFAM.Engine.InternalServices;
using Link.EFAM.Engine.Services;
using Link.EFAM.Security.AccessControl;
using Xunit;

namespace Link.EFAM.Tests
{
    public class ServiceTests : IClassFixture<ServerFixture>
    {
        private const string Share = "/tmp/efam/share";
        private readonly ServerFixture m_server;
        private readonly EFAMService m_service;

        public ServiceTests(ServerFixture server)
        {
            m_server = server;
            m_service = new EFAMService(server.Credential("alice"));
        }

        [Fact]
        public void SettingsComeFromTheServer()
        {
            Assert.Equal(new[] { Share, "/tmp/efam/archive" }, m_service.GetNetworkShareNames());
            Assert.Equal(new[] { Share + "/docs" }, m_service.GetFixedFolders());
            ServerProfile profile = m_service.GetAgentProfile();
            Assert.True(profile.UseRecycleBin);
            Assert.False(profile.AllowSaveAs);
            Assert.Equal(new[] { "Alice Kim", "Bob Lee" }, m_service.GetManagerList(Share + "/docs").Select(u => u.UserName));
            // Managers are listed only for the folder they are set on, not for its parent share.
            Assert.Empty(m_service.GetManagerList(Share));
            Assert.Throws<ArgumentNullException>(() => m_service.GetManagerList(null));
            Assert.Equal(4, m_service.GetAccessRules().Length);
        }

        [Fact]
        public void SharedDrivesAreDecryptedAndUnique()
        {
            var drives = m_service.GetSharedDrives();

            // Exactly two drives are expected, and the password is compared as plain text, so the
            // service decrypts it.
            Assert.Equal(2, drives.Count);
            Assert.Equal(Share + "/docs", drives[0].ShareName);
            Assert.Equal("*", drives[0].DriveName);
            Assert.Equal("Documents", drives[0].VolumeLabel);
            Assert.Equal(@"corp\alice", drives[0].UserName);
            Assert.Equal("drive-secret", drives[0].Password);
            Assert.Equal(Share + "/team", drives[1].ShareName);
            // An unset drive name, user and password come back as null, not as empty strings.
            Assert.Null(drives[1].DriveName);
            Assert.Null(drives[1].UserName);
            Assert.Null(drives[1].Password);
        }

        [Fact]
        public void SecurityPolicyGroupsRulesByFolder()
        {
            AccessControlPolicy policy = m_service.GetSecurityPolicy();

            var docs = policy.GetAccessControl(Share + "/docs").GetAccessRules().Single();
            Assert.Equal("alice", docs.Identity.Name);
            Assert.Equal((FileSystemRights)0xFF, docs.FileSystemRights);
            // The private subfolder keeps a rule of its own, marked NotInherit.
            var isolated = policy.GetAccessControl(Share + "/docs/private").GetAccessRules().Single();
            Assert.Equal(FileSystemRights.Read, isolated.FileSystemRights);
            Assert.True(isolated.NotInherit);
            Assert.False(isolated.NotPropagate);
            // "TEAM" finds the team folder's rule, so folders match ignoring case; a folder
            // without rules gives null.
            var team = policy.GetAccessControl(Share + "/TEAM").GetAccessRules().Single();
            Assert.Equal(FileSystemRights.Read | FileSystemRights.Write | FileSystemRights.ListDirectory, team.FileSystemRights);
            Assert.True(team.NotPropagate);
            Assert.Null(policy.GetAccessControl("/tmp/efam/archive"));
        }

        [Fact]
        public void ChangeUserPasswordReachesTheServer()
        {
            var bob = new EFAMService(m_server.Credential("bob"));
            Assert.True(bob.ChangeUserPassword("new-pw"));
            // Reading the password from the fixture's data proves the change reached the server.
            Assert.Equal("new-pw", m_server.Data.Users.Single(u => u.UserID == "bob").Password);
            // An unknown user gets false rather than an exception.
            Assert.False(new EFAMService(m_server.Credential("nobody")).ChangeUserPassword("x"));
            Assert.Throws<ArgumentNullException>(() => bob.ChangeUserPassword(null));
        }
    }
}
