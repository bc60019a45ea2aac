using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValbeDex.Desktop.Classes.Tests
{
    /// <summary>
    /// test.runsettings points HOME, the local application data folder and the machine registry at
    /// /tmp/kiosk-tests; this empties it once and makes what Windows always has there.
    /// </summary>
    public abstract class Sandbox
    {
        /// <summary>The machine policy key that Windows always has.</summary>
        protected const string MachineKey = @"Software\Microsoft\Windows\CurrentVersion\Policies\System";
        protected static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        protected static readonly string ExeDir = Path.GetDirectoryName(new Uri(typeof(UtilityMethod).Assembly.CodeBase).LocalPath);

        static Sandbox()
        {
            Assert.StartsWith("/tmp/kiosk-tests", AppData);
            if (Directory.Exists("/tmp/kiosk-tests"))
            {
                Directory.Delete("/tmp/kiosk-tests", true);
            }
            Directory.CreateDirectory(AppData);
            Registry.LocalMachine.CreateSubKey(MachineKey).Close();
        }

        /// <summary>Waits up to a minute for the condition to hold.</summary>
        protected static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 600 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        /// <summary>Starts the stand-in window program from beside the executable and waits for its window.</summary>
        protected static Process StartWindow(string file, string name, out IntPtr window)
        {
            Process process = Process.Start(Path.Combine(ExeDir, file), name);
            WaitFor(() => User32.FindWindow(name, null) != IntPtr.Zero);
            window = User32.FindWindow(name, null);
            return process;
        }
    }
}
