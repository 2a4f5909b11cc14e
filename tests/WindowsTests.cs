/*
 * Exercises SELBERIX Windows helpers: a minifilter installer that writes service keys, startup
 * entries in the current user's Run key, scheduled tasks and usable drive letters. Registry facts
 * note the first key along their path that did not exist before and delete it in finally, so they
 * leave none of the keys they made. The scheduler fact puts stubs/bin first on PATH, names a temp
 * file in SCHTASKS_FILE and polls that file until the expected text shows.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Link.SELBERIX.ServiceProcess;
using Link.SELBERIX.Win32;
using Microsoft.Win32;
using Xunit;

namespace Link.EFAM.Tests
{
    public class WindowsTests
    {
        private const string Services = @"SYSTEM\CurrentControlSet\services\";
        private const string Run = @"Software\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The first key along the path that does not exist yet: what a test that creates the
        /// path has to delete again. Null when the whole path exists.
        /// </summary>
        private static string FirstMissing(RegistryKey root, string path)
        {
            string[] names = path.Split('\\');
            // Prefixes grow one segment at a time: for SYSTEM\A\B it tries SYSTEM, SYSTEM\A, then
            // SYSTEM\A\B, and returns the first one that cannot be opened.
            for (int i = 1; i <= names.Length; i++)
            {
                string prefix = string.Join("\\", names, 0, i);
                using (RegistryKey key = root.OpenSubKey(prefix))
                    if (key == null)
                        return prefix;
            }
            return null;
        }

        [Fact]
        public void MinifilterInstallerRegistersTheService()
        {
            // Taken before Install, so finally removes only what this fact created.
            string created = FirstMissing(Registry.LocalMachine, Services + "EfamTestFilter");
            var installer = new MinifilterInstaller { ServiceName = "EfamTestFilter", Altitude = 370030 };
            try
            {
                Assert.True(installer.Install("/tmp/efam/EfamTestFilter.sys"));
                using (RegistryKey instances = Registry.LocalMachine.OpenSubKey(Services + @"EfamTestFilter\Instances"))
                using (RegistryKey instance = instances.OpenSubKey("EfamTestFilter Instance"))
                {
                    // Install writes an Instances key naming the default instance, with the
                    // altitude stored as a string and Flags as the number 0.
                    Assert.Equal("EfamTestFilter Instance", instances.GetValue("DefaultInstance"));
                    Assert.Equal("370030", instance.GetValue("Altitude"));
                    Assert.Equal(0, instance.GetValue("Flags"));
                }

                // A second Install under the same name fails with a Win32Exception carrying a
                // native code.
                var e = Assert.Throws<Win32Exception>(() => installer.Install("/tmp/efam/EfamTestFilter.sys"));
                Assert.Equal(1073, e.NativeErrorCode);

                // Uninstall removes the service, so the name is free again.
                installer.Uninstall();
                Assert.True(installer.Install("/tmp/efam/EfamTestFilter.sys"));
                // Uninstall may be called when the service is already gone.
                installer.Uninstall();
                installer.Uninstall();
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(created, false);
            }

            // The setters validate their input: a blank name and the altitude 29999 are both
            // rejected.
            Assert.Throws<ArgumentException>(() => installer.ServiceName = " ");
            Assert.Throws<ArgumentException>(() => installer.Altitude = 29999);
            Assert.Throws<ArgumentNullException>(() => installer.Install(null));
            Assert.Throws<ArgumentException>(() => installer.Install(" "));
        }

        [Fact]
        public void StartupProgramGoesToTheRunKey()
        {
            string created = FirstMissing(Registry.CurrentUser, Run);
            // The Run key is made if missing so AddStartupProgram has a key to write to; created
            // still names what to remove.
            Registry.CurrentUser.CreateSubKey(Run).Close();
            try
            {
                WindowsUtility.AddStartupProgram("EfamTest", "/opt/efam/agent --tray");
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Run))
                    Assert.Equal("/opt/efam/agent --tray", key.GetValue("EfamTest"));

                WindowsUtility.RemoveStartupProgram("EfamTest");
                // Removing a value that is already gone does not throw.
                WindowsUtility.RemoveStartupProgram("EfamTest");
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Run))
                    Assert.Null(key.GetValue("EfamTest"));
            }
            finally
            {
                if (created != null)
                    Registry.CurrentUser.DeleteSubKeyTree(created);
            }

            Assert.Throws<ArgumentException>(() => WindowsUtility.AddStartupProgram(" ", "x"));
            Assert.Throws<ArgumentException>(() => WindowsUtility.RemoveStartupProgram(" "));
        }

        private static string WaitForTasks(string file, Func<string, bool> done)
        {
            string text = "";
            // Polls every 20 ms for at most 250 rounds, about five seconds, and returns the last
            // text read even when done never held; a missing file reads as empty.
            for (int i = 0; i < 250 && !done(text); i++)
            {
                Thread.Sleep(20);
                text = File.Exists(file) ? File.ReadAllText(file) : "";
            }
            return text;
        }

        [Fact]
        public void SchedulerGetsQuotedTask()
        {
            string file = Path.Combine(Path.GetTempPath(), "efam-tasks-" + Guid.NewGuid().ToString("N"));
            string bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/bin"));
            Environment.SetEnvironmentVariable("SCHTASKS_FILE", file);
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            try
            {
                WindowsUtility.AddTaskToScheduler("Efam \"Agent\"", @"C:\Program Files\Efam\");
                // One line per task: the name, a tab, then the folder, both exactly as passed, so
                // the quotes in the name and the trailing backslash survive.
                Assert.Equal("Efam \"Agent\"\tC:\\Program Files\\Efam\\\n", WaitForTasks(file, text => text.Length > 0));

                WindowsUtility.RemoveTaskFromScheduler("Efam \"Agent\"");
                Assert.Equal("", WaitForTasks(file, text => text.Length == 0));
            }
            finally
            {
                File.Delete(file);
            }

            Assert.Throws<ArgumentException>(() => WindowsUtility.AddTaskToScheduler(" ", "x"));
            Assert.Throws<ArgumentException>(() => WindowsUtility.AddTaskToScheduler("x", " "));
            Assert.Throws<ArgumentException>(() => WindowsUtility.RemoveTaskFromScheduler(" "));
        }

        [Fact]
        public void UsableDriveNamesRunFromZDown()
        {
            var names = WindowsUtility.GetUsableDriveNames().ToArray();
            // Expects 23 names, Z: down to D:, since 'Z' minus 22 is 'D'; A:, B: and C: are not
            // offered.
            Assert.Equal(Enumerable.Range(0, 23).Select(i => (char)('Z' - i) + ":"), names);
        }
    }
}
