/*
 * Tests the engine through the filter adapter, the way the driver calls it, against a policy and
 * logs that the server keeps. One AdapterFixture activates the filter once for every test in the
 * Engine collection. Each test class instance resets the fixture, so each test starts with the
 * server's policy, an empty permission cache and a neutral behavior. The tests check rights as
 * flag text, what the Behavior hooks add, how the answers are cached, what reaches the server log,
 * and how rules and created files follow renames, moves and deletes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Link.EFAM.Common;
using Link.EFAM.Core;
using Link.EFAM.Engine;
using Link.EFAM.Engine.Caching;
using Link.EFAM.Engine.Filter;
using Link.EFAM.Engine.Services;
using Link.EFAM.Security;
using Xunit;

namespace Link.EFAM.Tests
{
    /// <summary>
    /// The engine as the agent joins it: the policy from the server in AccessManager, the filter
    /// active, and the driver's requests sent to the stand-in operator's adapter. Mono gives each
    /// watched process a pool thread of 200, so the tests share this one activation.
    /// </summary>
    public class AdapterFixture : ServerFixture
    {
        public readonly EFAMService Service;
        public readonly FileAccessControl Control;
        public readonly FilterTests.Behavior Behavior = new FilterTests.Behavior();
        public readonly IFacFilterAdapter Adapter;

        public AdapterFixture()
        {
            // The service and the control each get a credential of their own for the same user.
            Service = new EFAMService(Credential("alice"));
            Control = new FileAccessControl(Credential("alice"));
            // The behavior is attached before activation, so the hooks are in place for the first
            // request.
            Control.Behavior = Behavior;
            Control.Activate(new List<string>(Service.GetNetworkShareNames()));
            // Active is set only while an operator's filter is active, so the adapter is read
            // after Activate.
            Adapter = FacFilterOperator.Active.Adapter;
        }

        /// <summary>
        /// Hands AccessManager the server's policy anew, empties the cache and the behavior.
        /// </summary>
        public void Reset()
        {
            // Tests replace the policy or move its rules, and the cache would keep old answers, so
            // both are restored here.
            AccessManager.GetManager().SetPolicy(Service.GetSecurityPolicy(), Service.GetFixedFolders());
            PermissionCache.GetPermissionCache().Clear();
            Behavior.OnRights = delegate { };
            Behavior.OnLog = delegate { };
            Behavior.Report = true;
        }

        public override void Dispose()
        {
            Control.Deactivate();
            base.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds one AdapterFixture for every class in the Engine collection, disposes of it
    /// after the last one, and doesn't run these classes in parallel with each other.
    /// </summary>
    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<AdapterFixture>
    {
    }

    [Collection("Engine")]
    public class AdapterTests
    {
        private const string Share = "/tmp/efam/share";
        /// <summary>
        /// The flag names, with None for no rights, are those of the enum that GetPermissions
        /// returns; a Flags enum's ToString joins its set flags with ", ".
        /// </summary>
        private const string All = "Read, Write, CopyFiles, ListDirectory, CreateDirectories, Delete, Rename, Move";
        private readonly AdapterFixture m_engine;
        private readonly IFacFilterAdapter m_adapter;
        private readonly int m_self = Process.GetCurrentProcess().Id;

        public AdapterTests(AdapterFixture engine)
        {
            m_engine = engine;
            // xUnit makes a new instance for each test, so every test starts from a reset fixture.
            m_engine.Reset();
            m_adapter = engine.Adapter;
        }

        private string Rights(string path, bool isDir, int processId = 0)
        {
            // A process id of 0 means this test process.
            return m_adapter.GetPermissions(processId == 0 ? m_self : processId, path, isDir).ToString();
        }

        [Fact]
        public void FolderRulesDecide()
        {
            Assert.Equal(All, Rights(Share + "/docs/a.txt", false));
            Assert.Equal(All, Rights(Share + "/docs/sub", true));
            // The private folder is expected to get only Read, but its subfolder gets all rights.
            // So the private rule reaches just the folder itself, and for the subfolder
            // GetFileIOPermission goes on up to docs.
            Assert.Equal("Read", Rights(Share + "/docs/private", true));
            Assert.Equal(All, Rights(Share + "/docs/private/sub", true));
            Assert.Equal("Read, Write, ListDirectory", Rights(Share + "/team/x", true));
            // A trailing separator is expected to give the same answer as the path without it.
            Assert.Equal("Read, Write, ListDirectory", Rights(Share + "/team/x/", true));
            // One level further down, fewer rights reach, so Write is gone.
            Assert.Equal("Read, ListDirectory", Rights(Share + "/team/x/y", true));
            Assert.Equal("None", Rights("/tmp/efam/archive/a.txt", false));
            // int.MaxValue is used as a process id that isn't running, and it gets None even where
            // the rules grant all rights.
            Assert.Equal("None", m_adapter.GetPermissions(int.MaxValue, Share + "/docs/a.txt", false).ToString());
        }

        [Fact]
        public void FixedFolderKeepsItsPlace()
        {
            m_engine.Behavior.OnRights = (rights, info, path) => rights.AllowDelete = true;
            // Even though the hook allows delete, the docs folder is expected to get no Delete,
            // Rename or Move, while a file inside it keeps every right.
            Assert.Equal("Read, Write, CopyFiles, ListDirectory, CreateDirectories", Rights(Share + "/docs", true));
            Assert.Equal(All, Rights(Share + "/docs/a.txt", false));
            // In the team folder, the hook adds only Delete; once the hook is emptied, Delete goes
            // away again.
            Assert.Equal("Read, Write, ListDirectory, Delete", Rights(Share + "/team/b.txt", false));

            m_engine.Behavior.OnRights = delegate { };
            Assert.Equal("Read, Write, ListDirectory", Rights(Share + "/team/b.txt", false));
        }

        [Fact]
        public void AnswerIsCachedUntilCleared()
        {
            Assert.Equal("Read, Write, ListDirectory", Rights(Share + "/team/x", true));
            AccessManager.GetManager().SetPolicy(new Security.AccessControl.AccessControlPolicy(), new string[0]);
            // With an empty policy the cached answer still comes back. Only after Clear is the
            // empty policy asked, and it gives None.
            Assert.Equal("Read, Write, ListDirectory", Rights(Share + "/team/x", true));
            PermissionCache.GetPermissionCache().Clear();
            Assert.Equal("None", Rights(Share + "/team/x", true));
        }

        [Fact]
        public void CreatorMayDeleteItsOwnFile()
        {
            string file = Share + "/team/Mine.txt";
            ProcessInfo creator = null;
            // The hook hands over the process info the adapter records for this process.
            m_engine.Behavior.OnLog = info => creator = info;
            m_adapter.WriteLog(m_self, file, "", FileAction.Create);

            // After the Create report, the creating process is expected to gain Delete and Rename
            // on that file. Another process, another file, the same path asked as a folder, and an
            // Explorer or AcrobatReader kind don't get them.
            Assert.Equal("Read, Write, ListDirectory, Delete, Rename", Rights(file, false));
            int other = FilterTests.StartProgram("cmd.exe");
            Assert.Equal("Read, Write, ListDirectory", Rights(file, false, other));
            FilterTests.Stop(other);
            Assert.Equal("Read, Write, ListDirectory", Rights(Share + "/team/other.txt", false));
            Assert.Equal("Read, Write, ListDirectory", Rights(file, true));
            creator.Kind = ProcessKind.Explorer;
            Assert.Equal("Read, Write, ListDirectory", Rights(file, false));
            creator.Kind = ProcessKind.AcrobatReader;
            Assert.Equal("Read, Write, ListDirectory", Rights(file, false));
            // The kind is changed on the captured object, so it is set back before the test ends.
            creator.Kind = ProcessKind.Unknown;
        }

        [Fact]
        public void EachActionReachesTheServerLog()
        {
            // Folder actions are logged with the same word as file actions.
            var words = new Dictionary<FileAction, string>
            {
                { FileAction.Open, "OPEN" }, { FileAction.Modify, "MODIFY" }, { FileAction.Create, "CREATE" },
                { FileAction.CreateDirectory, "CREATE" }, { FileAction.Delete, "DELETE" }, { FileAction.DeleteDirectory, "DELETE" },
                { FileAction.Move, "MOVE" }, { FileAction.MoveDirectory, "MOVE" }, { FileAction.Rename, "RENAME" },
                { FileAction.RenameDirectory, "RENAME" }, { FileAction.Copy, "COPY" }
            };
            foreach (var each in words)
            {
                string name = "logged-" + each.Key;
                m_adapter.WriteLog(m_self, "/tmp/efam/archive/" + name, "/tmp/efam/archive/to", each.Key);
                // The server matches the name as a substring of the source file name. So
                // "logged-Create" would also match "logged-CreateDirectory", and Single holds only
                // because each shorter name is searched before the longer one is logged.
                var log = m_engine.Service.SearchLog(name, "", "", "").Single();
                Assert.Equal(each.Value, log.Action);
                Assert.Equal("alice", log.UserID);
                Assert.Equal("/tmp/efam/archive/to", log.Dest);
                // The IP field is expected to hold a dotted four-number address, a space, and a
                // bracketed run of upper-case hex digits and hyphens.
                Assert.Matches(@"^\d+\.\d+\.\d+\.\d+ \([0-9A-F-]*\)$", log.IP);
            }

            // With Report off, the action is expected not to reach the server log.
            m_engine.Behavior.Report = false;
            m_adapter.WriteLog(m_self, "/tmp/efam/archive/unreported", "", FileAction.Open);
            Assert.Empty(m_engine.Service.SearchLog("unreported", "", "", ""));

            // A null source or destination gives ArgumentNullException and a blank source gives
            // ArgumentException; an empty destination is accepted, as the other calls show.
            Assert.Throws<ArgumentNullException>(() => m_adapter.WriteLog(m_self, null, "", FileAction.Open));
            Assert.Throws<ArgumentException>(() => m_adapter.WriteLog(m_self, " ", "", FileAction.Open));
            Assert.Throws<ArgumentNullException>(() => m_adapter.WriteLog(m_self, "/a", null, FileAction.Open));
        }

        [Fact]
        public void UnreachableServerIsOnlyLogged()
        {
            var control = new FileAccessControl(new Credential { ServerUrl = new Uri("http://127.0.0.1:1/"), UserId = "alice" });
            // This control is never activated, so Active can't give its adapter, and the private
            // field is read by reflection instead. The test passes only if WriteLog to a server on
            // port 1 throws nothing.
            var adapter = (IFacFilterAdapter)typeof(FileAccessControl)
                .GetField("m_fltAdapter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            adapter.WriteLog(m_self, Share + "/a.txt", "", FileAction.Open);
        }

        [Fact]
        public void CreatedFilesFollowTheActions()
        {
            ProcessInfo creator = null;
            m_engine.Behavior.OnLog = info => creator = info;
            m_adapter.WriteLog(m_self, Share + "/Team/New.TXT", "", FileAction.Create);
            // A mixed-case path is expected to be recorded in lower case.
            Assert.Contains(Share + "/team/new.txt", creator.CreatedFiles);

            // A Rename that gives just the new file name moves the entry to that name in the same
            // folder, and a Delete drops it.
            m_adapter.WriteLog(m_self, Share + "/Team/New.TXT", "Renamed.TXT", FileAction.Rename);
            Assert.DoesNotContain(Share + "/team/new.txt", creator.CreatedFiles);
            Assert.Contains(Share + "/team/renamed.txt", creator.CreatedFiles);

            m_adapter.WriteLog(m_self, Share + "/team/renamed.txt", "", FileAction.Delete);
            Assert.DoesNotContain(Share + "/team/renamed.txt", creator.CreatedFiles);
        }

        [Fact]
        public void FolderActionsCarryTheRules()
        {
            Assert.Equal("Read, Write, ListDirectory", Rights(Share + "/team/x", true));
            // Renaming team to group moves the rules of team and of the folders under it, as
            // AccessManager.Rename does. Without those rules, team/x falls back to fewer rights.
            m_adapter.WriteLog(m_self, Share + "/team", "group", FileAction.RenameDirectory);
            Assert.Equal("Read, Write, ListDirectory", Rights(Share + "/group/x", true));
            Assert.Equal("Read, ListDirectory", Rights(Share + "/team/x", true));

            Assert.Equal("None", Rights("/tmp/efam/archive/group/x", true));
            // A MoveDirectory report gives the full new path, and the rules follow it out of the
            // share.
            m_adapter.WriteLog(m_self, Share + "/group", "/tmp/efam/archive/group", FileAction.MoveDirectory);
            Assert.Equal("Read, Write, ListDirectory", Rights("/tmp/efam/archive/group/x", true));

            Assert.Equal("Read", Rights(Share + "/docs/private", true));
            m_engine.Behavior.Report = false;
            // With Report off, the rules of the deleted folder are still dropped, so the folder
            // then gets the rights that reach it from docs, yet no log reaches the server.
            m_adapter.WriteLog(m_self, Share + "/docs/private", "", FileAction.DeleteDirectory);
            Assert.Equal(All, Rights(Share + "/docs/private", true));
            Assert.Empty(m_engine.Service.SearchLog("private", "", "", ""));
        }
    }
}
