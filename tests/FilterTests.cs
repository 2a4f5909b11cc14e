using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Link.EFAM.Common;
using Link.EFAM.Core;
using Link.EFAM.Engine;
using Link.EFAM.Engine.Filter;
using Xunit;

namespace Link.EFAM.Tests
{
    [Collection("Engine")]
    public class FilterTests
    {
        private readonly AdapterFixture m_engine;

        public FilterTests(AdapterFixture engine)
        {
            m_engine = engine;
        }

        public class Behavior : IAccessControlBehavior
        {
            public List<string> Activated;
            public FacFilterOperator Operator;
            public bool ConnectedWhenActivated;
            public Action<FileAccessRights, ProcessInfo, string> OnRights = delegate { };
            public bool Report = true;
            public Action<ProcessInfo> OnLog = delegate { };

            public void OnActivate(List<string> shareNames)
            {
                Activated = shareNames;
                ConnectedWhenActivated = Operator != null && Operator.IsConnected;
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

        [DllImport("libc")]
        private static extern int kill(int pid, int signal);

        /// <summary>
        /// Kills without a Process object: Mono delivers exits one watched process after another,
        /// so waiting on a kill command would take as long as an Exited event.
        /// </summary>
        internal static void Stop(int id)
        {
            kill(id, 9);
            for (int i = 0; i < 250 && Directory.Exists("/proc/" + id); i++)
                Thread.Sleep(20);
        }

        private static FacFilterOperator OperatorOf(FileAccessControl control)
        {
            return (FacFilterOperator)typeof(FileAccessControl)
                .GetField("m_fltOperator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        [Fact]
        public void ActivateAndDeactivateDriveTheOperator()
        {
            var credential = new Credential { ServerUrl = new Uri("http://127.0.0.1:1/"), UserId = "u", UseRecycleBin = true };
            var fac = new FileAccessControl(credential);
            var behavior = new Behavior { Operator = OperatorOf(fac) };
            fac.Behavior = behavior;
            var shares = new List<string> { "/srv/share", "/srv/docs" };
            int before = StartProgram("cmd.exe");

            fac.Activate(shares);
            FacFilterOperator op = FacFilterOperator.Active;
            Assert.Same(behavior.Operator, op);
            var adapter = Assert.IsType<FacFilterAdapter>(op.Adapter);
            int exited = 0;
            adapter.WorkersExited += delegate { exited++; };

            Assert.Same(shares, behavior.Activated);
            Assert.False(behavior.ConnectedWhenActivated);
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

            // Registered when the workers started, so still known after it exits.
            Stop(before);
            Assert.Equal(ProcessKind.CommandPrompt, adapter.GetProcessKind(before));

            var seen = new List<ProcessInfo>();
            behavior.Report = false;
            behavior.OnLog = seen.Add;
            adapter.WriteLog(Process.GetCurrentProcess().Id, "/srv/share/a.txt", "", FileAction.Open);
            fac.Deactivate();
            fac.Deactivate();
            adapter.WriteLog(Process.GetCurrentProcess().Id, "/srv/share/a.txt", "", FileAction.Open);
            // The table was cleared, so the process was looked up anew.
            Assert.NotSame(seen[0], seen[1]);
            Assert.False(op.IsConnected);
            Assert.Null(FacFilterOperator.Active);
            Assert.Equal(1, exited);
        }

        [Fact]
        public void FailedActivationLeavesFilterDisconnected()
        {
            var fac = new FileAccessControl(new Credential { ServerUrl = new Uri("http://127.0.0.1:1/"), UserId = "u" });
            var op = OperatorOf(fac);

            Assert.Throws<ArgumentException>(() => fac.Activate(new List<string> { "/srv/share", "" }));
            Assert.False(op.IsConnected);
            Assert.False(op.IsActivated);
            Assert.Throws<ArgumentNullException>(() => fac.Activate(null));
        }

        [Fact]
        public void AdapterTracksProcesses()
        {
            IFacFilterAdapter adapter = m_engine.Adapter;
            int created = StartProgram("cmd.exe");
            int gone = StartProgram("explorer.exe");

            var e = new ProcessCreatedEventArgs(created);
            adapter.OnProcessCreated(e);
            Assert.Equal(ProcessKind.CommandPrompt, e.Kind);
            Assert.Equal(ProcessKind.CommandPrompt, adapter.GetProcessKind(created));
            Stop(created);

            Stop(gone);
            Assert.Equal(ProcessKind.Unknown, adapter.GetProcessKind(gone));

            // Exited while it is read: Mono still finds an id whose Process object it holds, then
            // cannot read the name.
            int ended = Process.Start(new ProcessStartInfo("/bin/true") { UseShellExecute = false }).Id;
            Stop(ended);
            Assert.Equal(ProcessKind.Unknown, adapter.GetProcessKind(ended));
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
