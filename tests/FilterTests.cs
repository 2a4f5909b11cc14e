using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using Link.EFAM.Common;
using Link.EFAM.Core;
using Link.EFAM.Engine;
using Link.EFAM.Engine.Filter;
using Xunit;

namespace Link.EFAM.Tests
{
    public class FilterTests
    {
        internal class Behavior : IAccessControlBehavior
        {
            public List<string> Activated;
            public bool ActiveWhenActivated;
            public Action<FileAccessRights, ProcessInfo, string> OnRights = delegate { };
            public bool Report = true;
            public Action<ProcessInfo> OnLog = delegate { };

            public void OnActivate(List<string> shareNames)
            {
                Activated = shareNames;
                ActiveWhenActivated = FacFilterOperator.Active != null;
            }

            public void OnGetPermissions(FileAccessRights permission, ProcessInfo processInfo, string path, bool isDir)
            {
                OnRights(permission, processInfo, path);
            }

            public bool OnWriteLog(ProcessInfo processInfo, string path, string newPath, FileAction action)
            {
                OnLog(processInfo);
                return Report;
            }
        }

        /// <summary>
        /// Starts a copy of sleep under the given name as a child of a shell that reaps it, so it is
        /// no child of this process, as the agent's watched processes are not; Mono reports
        /// "cmd.exe.exe" as "cmd.exe". No Process object is kept: Mono shares one handle per id.
        /// </summary>
        internal static int StartProgram(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "efam-programs");
            Directory.CreateDirectory(dir);
            if (!File.Exists(Path.Combine(dir, name + ".exe")))
                File.Copy("/bin/sleep", Path.Combine(dir, name + ".exe"));
            var start = new ProcessStartInfo("/bin/sh", "-c 'PATH=" + dir + " " + name + ".exe 60 >/dev/null 2>&1 & echo $!; wait'")
                { UseShellExecute = false, RedirectStandardOutput = true };
            int id = int.Parse(Process.Start(start).StandardOutput.ReadLine());
            // Until the fork has run exec, the process still bears the shell's name (the kernel
            // keeps 15 characters of it).
            string comm = (name + ".exe").Substring(0, Math.Min(15, name.Length + 4));
            for (int i = 0; i < 250 && File.ReadAllText("/proc/" + id + "/comm").Trim() != comm; i++)
                Thread.Sleep(20);
            return id;
        }

        internal static void Stop(int id)
        {
            Process.Start("kill", id.ToString()).WaitForExit();
            for (int i = 0; i < 250 && Directory.Exists("/proc/" + id); i++)
                Thread.Sleep(20);
        }

        [Fact]
        public void ActivateAndDeactivateDriveTheOperator()
        {
            var credential = new Credential { ServerUrl = new Uri("http://127.0.0.1:1/"), UserId = "u", UseRecycleBin = true };
            var fac = new FileAccessControl(credential);
            var behavior = new Behavior();
            fac.Behavior = behavior;
            var shares = new List<string> { "/srv/share", "/srv/docs" };

            fac.Activate(shares);
            FacFilterOperator op = FacFilterOperator.Active;
            var adapter = Assert.IsType<FacFilterAdapter>(op.Adapter);
            int exited = 0;
            adapter.WorkersExited += delegate { exited++; };

            Assert.Same(shares, behavior.Activated);
            Assert.False(behavior.ActiveWhenActivated);
            Assert.Same(behavior, adapter.Behavior);
            Assert.True(op.IsConnected && op.IsActivated && op.IsMsOfficeCacheSet);
            Assert.Equal(shares.ToArray(), op.RemotePaths);
            var temp = new List<string>();
            foreach (string each in new[] {
                Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User),
                Environment.GetFolderPath(Environment.SpecialFolder.InternetCache),
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) })
            {
                if (!string.IsNullOrEmpty(each)) temp.Add(each);
            }
            Assert.Equal(temp.ToArray(), op.TemporaryPaths);
            Assert.Equal(8, op.ThreadCount);
            Assert.Equal(5, op.RequestCount);
            Assert.True(op.UseRecycleBin);
            Assert.False(op.AllowSaveAs);

            fac.Deactivate();
            fac.Deactivate();
            Assert.False(op.IsConnected);
            Assert.Null(FacFilterOperator.Active);
            Assert.Equal(1, exited);
        }

        [Fact]
        public void FailedActivationLeavesFilterDisconnected()
        {
            var fac = new FileAccessControl(new Credential { ServerUrl = new Uri("http://127.0.0.1:1/"), UserId = "u" });
            var op = (FacFilterOperator)typeof(FileAccessControl)
                .GetField("m_fltOperator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fac);

            Assert.Throws<ArgumentException>(() => fac.Activate(new List<string> { "/srv/share", "" }));
            Assert.False(op.IsConnected);
            Assert.False(op.IsActivated);
            Assert.Throws<ArgumentNullException>(() => fac.Activate(null));
        }

        [Fact]
        public void AdapterTracksProcesses()
        {
            int before = StartProgram("cmd.exe");
            var fac = new FileAccessControl(new Credential { ServerUrl = new Uri("http://127.0.0.1:1/"), UserId = "u" });
            var behavior = new Behavior { Report = false };
            var seen = new List<ProcessInfo>();
            behavior.OnLog = delegate (ProcessInfo info) { seen.Add(info); };
            fac.Behavior = behavior;
            fac.Activate(new List<string> { "/srv/share" });
            var adapter = (FacFilterAdapter)FacFilterOperator.Active.Adapter;
            int exited = 0;
            adapter.WorkersExited += delegate { exited++; };
            int created = StartProgram("cmd.exe");
            int gone = StartProgram("explorer.exe");
            try
            {
                // Registered when the workers started, so still known after it exits.
                Stop(before);
                Assert.Equal(ProcessKind.CommandPrompt, adapter.GetProcessKind(before));

                var e = new ProcessCreatedEventArgs(created);
                adapter.OnProcessCreated(e);
                Assert.Equal(ProcessKind.CommandPrompt, e.Kind);
                Assert.Equal(ProcessKind.CommandPrompt, adapter.GetProcessKind(created));

                Stop(gone);
                Assert.Equal(ProcessKind.Unknown, adapter.GetProcessKind(gone));

                adapter.WriteLog(created, "/srv/share/a.txt", "", FileAction.Open);
                fac.Deactivate();
                adapter.WriteLog(created, "/srv/share/a.txt", "", FileAction.Open);
            }
            finally
            {
                fac.Deactivate();
                Stop(created);
            }

            // The table was cleared, so the process was looked up anew.
            Assert.Equal(1, exited);
            Assert.Equal(2, seen.Count);
            Assert.NotSame(seen[0], seen[1]);
        }

        [Fact]
        public void ProcessInfoForgetsCreatedFilesOnExit()
        {
            int process = StartProgram("winword.exe");
            var info = new ProcessInfo(process);
            info.CreatedFiles.Add("/srv/share/a.txt");
            Assert.Equal("winword.exe", info.FileName);

            info.Kind = ProcessKind.AcrobatReader;
            Assert.Equal(ProcessKind.AcrobatReader, info.Kind);
            Assert.Throws<InvalidEnumArgumentException>(() => info.Kind = (ProcessKind)8);

            // Mono tells of each exit in turn over every process watched so far, so this can
            // take a while after the filter has registered all running processes.
            Stop(process);
            for (int i = 0; i < 3000 && !info.HasExited; i++)
                Thread.Sleep(100);
            Assert.True(info.HasExited);
            Assert.Empty(info.CreatedFiles);
        }
    }
}
