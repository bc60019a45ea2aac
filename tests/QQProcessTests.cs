using System.Diagnostics;
using System.IO;
using Xunit;

namespace ValbeDex.Desktop.Classes.Tests
{
    public class QQProcessTests : Sandbox
    {
        /// <summary>True when the process is gone or only waits to be reaped.</summary>
        static bool Ended(string pid)
        {
            string stat = "/proc/" + pid + "/stat";
            return !File.Exists(stat) || File.ReadAllText(stat).Contains(") Z ");
        }

        [Fact]
        public void KillQQProcessesEndsQQWithItsChildren()
        {
            // The stand-in QQ with a child of its own, started by a shell that waits for it, since
            // Mono keeps the first name of a process that it started itself.
            Process shell = Process.Start(new ProcessStartInfo("sh",
                "-c \"(sleep 600 & echo $!; exec '" + Path.Combine(ExeDir, "app", "QQ.exe") + "') & wait\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string child = shell.StandardOutput.ReadLine();
            WaitFor(UtilityMethod.IsQQProcessRunning);
            Globals.QQProcess = Process.GetProcessesByName("QQ")[0];

            UtilityMethod.KillQQProcesses();

            WaitFor(() => Ended(child) && !UtilityMethod.IsQQProcessRunning());
        }
    }
}
