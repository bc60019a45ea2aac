using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValbeDex.Desktop.Classes.Tests
{
    /// <summary>
    /// Points HOME (the user registry and local application data) and MONO_REGISTRY_PATH (the machine
    /// registry) at a temporary folder before a test touches them.
    /// </summary>
    public abstract class Sandbox
    {
        protected static readonly string Home = Path.Combine(Path.GetTempPath(), "kiosk-tests-" + Guid.NewGuid().ToString("N"));
        protected static readonly string AppData;
        protected static readonly string ExeDir = Path.GetDirectoryName(new Uri(typeof(UtilityMethod).Assembly.CodeBase).LocalPath);

        static Sandbox()
        {
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Home, "machine"));
            AppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(AppData);
        }
    }
}
