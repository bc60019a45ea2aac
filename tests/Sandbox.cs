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
            Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Policies\System").Close();
        }

        /// <summary>Starts the stand-in window program from beside the executable and waits for its window.</summary>
        protected static Process StartWindow(string file, string name, out IntPtr window)
        {
            Process process = Process.Start(Path.Combine(ExeDir, file), name);
            window = IntPtr.Zero;
            for (int i = 0; i < 50 && window == IntPtr.Zero; i++)
            {
                Thread.Sleep(100);
                window = User32.FindWindow(name, null);
            }
            Assert.NotEqual(IntPtr.Zero, window);
            return process;
        }
    }
}
