using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ValbeDex.Desktop.Classes.Tests
{
    /// <summary>The whole kiosk session, started as the README starts it.</summary>
    public class SessionTests : Sandbox
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(ExeDir, "..", "..", "..", ".."));
        static readonly string AppAsar = Path.Combine(Root, "src", "bin", "Debug", "net48", "app", "resources", "app.asar");
        static readonly string UserPolicies = Path.Combine(Environment.GetEnvironmentVariable("HOME"),
            ".mono", "registry", "CurrentUser", "software", "microsoft", "windows", "currentversion", "policies", "system");

        static Process StartSession()
        {
            File.WriteAllText(Path.Combine(AppData, "qqocb.dll"), "bundle");
            Process session = Process.Start(new ProcessStartInfo(Path.Combine(Root, "stubs", "run")) { UseShellExecute = false });
            WaitFor(() => File.Exists(AppAsar) && Directory.Exists(UserPolicies));
            WaitFor(() => User32.GetForegroundWindow() != IntPtr.Zero
                && User32.GetForegroundWindow() == User32.FindWindow("QQ", null));
            return session;
        }

        [Fact]
        public void TheSessionEndsWhenQQEnds()
        {
            using (Process session = StartSession())
            {
                Assert.False(User32.IsWindowVisible(User32.FindWindow("Shell_TrayWnd", null)));

                foreach (Process qq in Process.GetProcessesByName("QQ"))
                {
                    qq.Kill();
                }

                Assert.True(session.WaitForExit(60000));
                Assert.False(File.Exists(AppAsar));
                Assert.False(Directory.Exists(UserPolicies));
                Assert.True(User32.IsWindowVisible(User32.FindWindow("Shell_TrayWnd", null)));
            }
        }

        [Fact]
        public void TheCleanupRunsAfterAnAbruptEnd()
        {
            using (Process session = StartSession())
            {
                Process.Start("pkill", "-KILL -P " + session.Id).WaitForExit();

                WaitFor(() => !UtilityMethod.IsQQProcessRunning() && !File.Exists(AppAsar));
                Assert.True(session.WaitForExit(60000));
                UtilityMethod.DisableKioskMode();
            }
        }
    }
}
