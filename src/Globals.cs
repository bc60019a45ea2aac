using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace ValbeDex.Desktop.Classes
{
    public static class Globals
    {
        public static IntPtr MainFormWindowHandle = IntPtr.Zero;
        public static IntPtr QQAppWindowHandle = IntPtr.Zero;
        public static Process? QQProcess = null;
        public static bool ProtectAsar = ReadSetting("ProtectAsar");
        static readonly bool DebugMode = ReadSetting("DebugMode");

        /// <summary>The plain text log file, kiosk.log in the user's local application data folder.</summary>
        public static string LogFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "kiosk.log");

        static readonly object LogLock = new object();

        static bool ReadSetting(String name)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[name], out value) && value;
        }

        public static void LogDebugMode(String source, String message)
        {
            if (DebugMode)
            {
                WriteLog("DEBUG", source, message);
            }
        }

        public static void LogError(String source, String message)
        {
            WriteLog("ERROR", source, message);
        }

        static void WriteLog(String level, String source, String message)
        {
            lock (LogLock)
            {
                File.AppendAllText(LogFile, String.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}: {3}{4}",
                    DateTime.Now, level, source, message, Environment.NewLine));
            }
        }
    }
}
