/*
 * Switches the desktop into and out of a locked-down kiosk state by writing and removing per-user
 * and machine registry policy values, creating a keyboard filter and hiding the taskbar, then
 * undoing these steps. It also manages a QQ client that runs beside it: an app.asar bundle under
 * the executable's folder is copied in from a file in local application data and later deleted,
 * either directly or by a hidden PowerShell process that waits for this process to exit. QQ
 * processes are found by name and their windows by enumerating top-level windows. The chat window
 * is forced to the foreground with thread-input attachment and a synthetic Alt key press. The
 * static KeyBoardFilter field carries the filter from EnableKioskMode to DisableKioskMode, which
 * disposes it. The trailing structs, delegates and enums give native layouts, callback signatures
 * and flag values for interop.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ValbeDex.Desktop.Classes
{
    public static partial class UtilityMethod
    {
        /// <summary>
        /// Set by EnableKioskMode and disposed by DisableKioskMode; it stays null until kiosk mode
        /// is first enabled and is not reset to null after disposal.
        /// </summary>
        static KeyboardFilter? KeyBoardFilter = null;
        /// <summary>
        /// Writes the string "1" under name in an HKCU subkey, and CreateSubKey also opens the key
        /// when it already exists. With the default Unknown kind the type is inferred from the
        /// string, so the value is stored as REG_SZ. Passing DWord makes the registry API convert
        /// "1" to the number 1.
        /// </summary>
        static void SetRegistryKeyValue(String name, String subkey, RegistryValueKind valueKind = RegistryValueKind.Unknown)
        {
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(subkey);
            if (valueKind == RegistryValueKind.Unknown)
            {
                key.SetValue(name, "1");
            }
            else
            {
                key.SetValue(name, "1", valueKind);
            }
            key.Flush();
            key.Close();
        }

        public static void EnableKioskMode()
        {
            Globals.LogDebugMode("UtilityMethod.EnableKioskMode", "START..");

            string Policies_System = @"Software\Microsoft\Windows\CurrentVersion\Policies\System";
            string Policies_Explorer = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";

            // These first four use the Unknown kind and so are stored as strings, while the calls
            // that follow store DWORDs.
            SetRegistryKeyValue("DisableTaskMgr", Policies_System);
            SetRegistryKeyValue("NoLogoff", Policies_System);
            SetRegistryKeyValue("NoClose", Policies_System);
            SetRegistryKeyValue("ShutdownWithoutLogon", Policies_System);
            SetRegistryKeyValue("DisableLockWorkstation", Policies_System, RegistryValueKind.DWord); //Disable lock workstation
            SetRegistryKeyValue("HideFastUserSwitching", Policies_System, RegistryValueKind.DWord); //Disable change user
            SetRegistryKeyValue("DisableChangePassword", Policies_System, RegistryValueKind.DWord); //Hide change-password

            SetRegistryKeyValue("NoLogoff", Policies_Explorer, RegistryValueKind.DWord); //Disable Logoff explorer
            SetRegistryKeyValue("NoClose", Policies_Explorer, RegistryValueKind.DWord); //Disable Extorer close
            SetRegistryKeyValue("DisableNotificationCenter", Policies_Explorer, RegistryValueKind.DWord); //Disable open notification
            SetRegistryKeyValue("ShowTaskViewButton", Policies_Explorer, RegistryValueKind.DWord); //Exit taskview

            //remove the ability to log off or change user...
            RegistryKey key;
            try
            {
                // This writes to the machine hive, which needs write access to LocalMachine; without
                // it, or without the key, it is skipped. It only adds the value when it is absent,
                // so an existing value is kept.
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Policies_System, true);
                if (key.GetValue("HideFastUserSwitching") == null)
                {
                    key.SetValue("HideFastUserSwitching", 1, RegistryValueKind.DWord);
                }
                key.Close();
            }
            catch (Exception) { }

            //remove autorun (for security sake)
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Policies_Explorer, true);
            // OpenSubKey returns null when the key is absent, so it is created here rather than
            // dereferencing null.
            if (key == null)
            {
                key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Policies_Explorer);
            }
            // 0xFF sets every bit of the drive-type mask, so autorun is off for all drive types;
            // an int argument is stored as a DWORD.
            key.SetValue("NoDriveTypeAutoRun", 0XFF); //255
            key.Close();

            //Remove default record user key
            var keyGameDVR = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\GameDVR", true);
            if (keyGameDVR == null)
            {
                keyGameDVR = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\GameDVR");
            }
            keyGameDVR.SetValue("AppCaptureEnabled", 0, RegistryValueKind.DWord);
            keyGameDVR.Close();

            //No text prediction
            var keyInput = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Input\Settings", true);
            if (keyInput == null)
            {
                keyInput = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Input\Settings");
            }
            keyInput.SetValue("EnableHwkbTextPrediction", 0, RegistryValueKind.DWord);
            keyInput.SetValue("EnableHwkbAutocorrection2", 0, RegistryValueKind.DWord);
            keyInput.Close();

            //Keyboard filter
            KeyBoardFilter = new KeyboardFilter();

            //in order to disable reliably...
            Taskbar.Hide();
            Globals.LogDebugMode("UtilityMethod.EnableKioskMode", "END!");
        }

        /// <summary>
        /// Each undo step sits in its own empty catch, so one failure does not stop the rest. Both
        /// HKCU policy subtrees are deleted whole, which also removes any other policy values under
        /// them, not only the ones EnableKioskMode wrote. The values restored afterwards are fixed
        /// constants, because the earlier values were never saved.
        /// </summary>
        public static void DisableKioskMode()
        {
            Globals.LogDebugMode("UtilityMethod.DisableKioskMode", "START..");
            string Policies_System = @"Software\Microsoft\Windows\CurrentVersion\Policies\System";
            string Policies_Explorer = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";

            RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
            try
            {
                // Opened read-only only to test whether the key exists, then closed before the
                // whole tree is deleted.
                RegistryKey key_Policies = key.OpenSubKey(Policies_System);
                if (key_Policies != null)
                {
                    key_Policies.Close();
                    key.DeleteSubKeyTree(Policies_System);
                }
            }
            catch (Exception) { }

            try
            {
                RegistryKey key_CU_Policies_Explorer = key.OpenSubKey(Policies_Explorer);
                if (key_CU_Policies_Explorer != null)
                {
                    key_CU_Policies_Explorer.Close();
                    try
                    {
                        key.DeleteSubKeyTree(Policies_Explorer);
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }

            //make the ability to log off available
            try
            {
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Policies_System, true);
                // Throws when LocalMachine cannot be opened for writing or the key is missing; the
                // outer catch then skips this step.
                if (key.GetValue("HideFastUserSwitching") != null)
                {
                    try
                    {
                        key.DeleteValue("HideFastUserSwitching");
                    }
                    catch (Exception) { }
                }
                key.Close();
            }
            catch (Exception) { }

            //autorun back to 0X91
            try
            {
                // Because the Explorer tree was deleted above, the key is normally recreated here
                // before 0x91 (145) is written.
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Policies_Explorer, true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Policies_Explorer);
                }
                key.SetValue("NoDriveTypeAutoRun", 0X91);
                key.Close();
            }
            catch (Exception) { }

            //Set default record user key
            try
            {
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\GameDVR", true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\GameDVR");
                }
                // Writes 1 regardless of what the value held before kiosk mode was enabled.
                key.SetValue("AppCaptureEnabled", 1, RegistryValueKind.DWord);
                key.Close();
            }
            catch (Exception) { }

            //Default text prediction
            try
            {
                key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Input\Settings", true);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Input\Settings");
                }
                key.SetValue("EnableHwkbTextPrediction", 1, RegistryValueKind.DWord);
                key.SetValue("EnableHwkbAutocorrection2", 1, RegistryValueKind.DWord);
                key.Close();
            }
            catch (Exception) { }

            try
            {
                EdgeGestureUtil.DisableEdgeGestures(Globals.MainFormWindowHandle, false);
            }
            catch (Exception) { }

            // Dispose runs only if EnableKioskMode created a filter in this process.
            if (KeyBoardFilter != null)
            {
                KeyBoardFilter.Dispose();
            }

            // Runs last and outside any try, so an exception here reaches the caller after all
            // registry steps are done.
            Taskbar.Show();   // in order to reliably disable the mode again...
            Globals.LogDebugMode("UtilityMethod.DisableKioskMode", "END!");
        }

        /// <summary>
        /// Opens lockscreen.jpg from the executable's folder and passes it to the WinRT LockScreen
        /// API as a random-access stream. The using block keeps the file open until the await
        /// finishes. A missing file or an API failure is logged rather than thrown, so an awaiting
        /// caller sees no exception from these.
        /// </summary>
        public static async Task SetDefaultLockScreen()
        {
            Globals.LogDebugMode("UtilityMethod.SetDefaultLockScreen", "START..");
            try
            {
                var img = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath) + "\\lockscreen.jpg";
                using (FileStream filestream = new FileStream(img, FileMode.Open))
                {
                    await Windows.System.UserProfile.LockScreen.SetImageStreamAsync(
                        filestream.AsRandomAccessStream());
                }
                Globals.LogDebugMode("UtilityMethod.SetDefaultLockScreen", "END!");
            }
            catch (Exception ex)
            {
                Globals.LogError("UtilityMethod.SetDefaultLockScreen", ex.Message);
            }
        }

        /// <summary>
        /// Gets the disk location where QQ stores its single-file application bundle.
        /// </summary>
        /// <returns>The full path to <c>app\resources\app.asar</c> next to this executable.</returns>
        static string GetAppAsarPath()
        {
            // CodeBase is a URI; its local path is a plain disk path on every platform.
            return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath)
                + "\\app\\resources\\app.asar";
        }

        /// <summary>
        /// Copies the protected QQ bundle back into QQ's resources directory.
        /// </summary>
        public static void RestoreAppAsar()
        {
            // Guarded by the same ProtectAsar flag as DeleteAppAsar and
            // ScheduleAsarCleanupOnProcessExit, so restore and cleanup are both active or both
            // skipped.
            if (!Globals.ProtectAsar)
            {
                return;
            }

            Globals.LogDebugMode("UtilityMethod.RestoreAppAsar", "START..");
            // The file qqocb.dll in the user's local application data folder is the source; its
            // bytes become app.asar.
            string localAppDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "qqocb.dll");
            string appAsarPath = GetAppAsarPath();

            // CreateDirectory does nothing when app\resources exists and creates it otherwise, so
            // the copy cannot fail on a missing folder. Overwrite true replaces any existing
            // bundle. A missing source file throws to the caller, since nothing here catches it.
            Directory.CreateDirectory(Path.GetDirectoryName(appAsarPath));
            File.Copy(localAppDataPath, appAsarPath, true);
            Globals.LogDebugMode("UtilityMethod.RestoreAppAsar", "END!");
        }

        public static bool IsQQProcessRunning()
        {
            try
            {
                // The name is matched without the .exe extension; any failure is reported as not
                // running.
                return Process.GetProcessesByName("QQ").Length > 0;
            }
            catch (Exception) { return false; }
        }

        /// <summary>Brings the QQ window to the foreground with robust focus recovery for quiz questions.</summary>
        public static void BringQQWindowToFront()
        {
            Globals.LogDebugMode("UtilityMethod.BringQQWindowToFront", "START..");
            try
            {
                // Returns Zero unless a visible, non-tool QQ window of at least 100 by 100 exists.
                // This return, like the one below, leaves before the END log line.
                IntPtr qqHwnd = FindQQWindow();
                if (qqHwnd == IntPtr.Zero)
                {
                    return;
                }

                uint activeProcessId = 0;
                IntPtr activeHwnd = User32.GetForegroundWindow();
                User32.GetWindowThreadProcessId(activeHwnd, out activeProcessId);
                // If QQ already owns the foreground, nothing below runs. This also leaves
                // QQAppWindowHandle unchanged.
                if (IsQQProcessId(activeProcessId))
                {
                    return;
                }

                // A minimized window needs SW_RESTORE; SW_SHOW alone would leave it minimized.
                if (User32.IsIconic(qqHwnd))
                {
                    User32.ShowWindow(qqHwnd, 9); // SW_RESTORE
                }
                else
                {
                    User32.ShowWindow(qqHwnd, 5); // SW_SHOW
                }

                // Make it topmost
                User32.SetWindowPos(qqHwnd, User32.HWND_TOPMOST, 0, 0, 0, 0, 0x0040 | 0x0002 | 0x0001);

                // Thread-input-attachment trick: allows SetForegroundWindow to succeed
                // even when the calling process does not own the foreground window.
                uint userTid = Kernel32.GetCurrentThreadId();
                uint foreProcessId, targetProcessId;
                uint qqTid = User32.GetWindowThreadProcessId(qqHwnd, out targetProcessId);
                // The foreground window is read again because ShowWindow and SetWindowPos may have
                // changed it since the earlier check.
                uint activeTid = User32.GetWindowThreadProcessId(User32.GetForegroundWindow(), out foreProcessId);
                bool attachedToForeground = false, attachedToTarget = false;

                try
                {
                    // A thread cannot attach to itself, so this thread's own ID is skipped. QQ's
                    // thread is skipped when it already owns the foreground so it is not attached
                    // twice.
                    if (activeTid != 0 && activeTid != userTid)
                    {
                        attachedToForeground = User32.AttachThreadInput(userTid, activeTid, true);
                    }
                    if (qqTid != 0 && qqTid != userTid && qqTid != activeTid)
                    {
                        attachedToTarget = User32.AttachThreadInput(userTid, qqTid, true);
                    }

                    User32.BringWindowToTop(qqHwnd);
                    User32.SetForegroundWindow(qqHwnd);
                    User32.SetFocus(qqHwnd);
                }
                finally
                {
                    // Only attachments that succeeded are undone, in reverse order, and the
                    // finally block undoes them even if a focus call throws.
                    if (attachedToTarget)
                    {
                        User32.AttachThreadInput(userTid, qqTid, false);
                    }
                    if (attachedToForeground)
                    {
                        User32.AttachThreadInput(userTid, activeTid, false);
                    }
                }

                // Stored after the first attempt, whether or not QQ actually took the foreground.
                Globals.QQAppWindowHandle = qqHwnd;
                User32.GetWindowThreadProcessId(User32.GetForegroundWindow(), out foreProcessId);
                if (!IsQQProcessId(foreProcessId))
                {
                    // Alt-key nudge: common Win32 trick that satisfies the
                    // "user-initiated input" check inside SetForegroundWindow.
                    User32.keybd_event(0xA4, 0, 0x0000, 0); // VK_LMENU down
                    User32.SetForegroundWindow(qqHwnd);
                    User32.BringWindowToTop(qqHwnd);
                    User32.keybd_event(0xA4, 0, 0x0002, 0); // VK_LMENU up

                    // After the Alt-key attempt there is no further retry; a failure is only
                    // logged.
                    User32.GetWindowThreadProcessId(User32.GetForegroundWindow(), out foreProcessId);
                    if (!IsQQProcessId(foreProcessId))
                    {
                        Globals.LogError("UtilityMethod.BringQQWindowToFront",
                            "QQ window did not accept focus.");
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.LogError("UtilityMethod.BringQQWindowToFront", ex.Message);
            }
            Globals.LogDebugMode("UtilityMethod.BringQQWindowToFront", "END!");
        }

        /// <summary>True when processes contains a process with the requested Win32 process ID.</summary>
        private static bool ContainsProcessId(Process[] processes, uint processId)
        {
            for (int i = 0; i < processes.Length; i++)
            {
                try
                {
                    // The uint ID is cast to int for comparison; an exception reading one entry is
                    // swallowed so the remaining entries are still checked.
                    if (processes[i].Id == (int)processId)
                    {
                        return true;
                    }
                }
                catch (Exception) { }
            }
            return false;
        }

        /// <summary>True when processId belongs to a running QQ process at the time of the check.</summary>
        private static bool IsQQProcessId(uint processId)
        {
            // Returns false for ID 0 without taking a process snapshot.
            if (processId == 0)
            {
                return false;
            }

            // A new snapshot is taken on every call. FindQQWindow checks visibility first, so it
            // pays for one snapshot per visible top-level window.
            Process[] qqProcesses = Process.GetProcessesByName("QQ");
            try
            {
                return ContainsProcessId(qqProcesses, processId);
            }
            finally
            {
                // The finally block disposes every Process object in the snapshot after the result
                // is computed, even if the search throws.
                for (int i = 0; i < qqProcesses.Length; i++)
                {
                    qqProcesses[i].Dispose();
                }
            }
        }

        /// <summary>The first visible QQ top-level window that is no tool window and is large enough.</summary>
        private static IntPtr FindQQWindow()
        {
            // The lambda writes the match into found, and returning false stops EnumWindows at the
            // first match in enumeration order. When nothing matches, found stays Zero.
            IntPtr found = IntPtr.Zero;
            User32.EnumWindows((hWnd, lParam) =>
            {
                uint processId;
                User32.GetWindowThreadProcessId(hWnd, out processId);
                if (User32.IsWindowVisible(hWnd) && IsQQProcessId(processId)
                    && !IsToolWindow(hWnd) && IsUsableWindow(hWnd))
                {
                    found = hWnd;
                    return false;
                }
                return true;
            }, IntPtr.Zero);
            return found;
        }

        /// <summary>True when the top-level window has WS_EX_TOOLWINDOW.</summary>
        private static bool IsToolWindow(IntPtr hWnd)
        {
            int exStyle = User32.GetWindowLong(hWnd, -20); // GWL_EXSTYLE
            return (exStyle & 0x80) != 0; // WS_EX_TOOLWINDOW
        }

        /// <summary>True when the window rectangle is large enough to be the QQ chat window.</summary>
        private static bool IsUsableWindow(IntPtr hWnd)
        {
            Rect rect;
            if (!User32.GetWindowRect(hWnd, out rect))
            {
                return false;
            }

            // For example, a window with left 10 and right 110 is 100 wide and passes, while one
            // with right 109 is 99 wide and fails; a failed GetWindowRect also fails.
            int width = rect.right - rect.left;
            int height = rect.bottom - rect.top;
            return width >= 100 && height >= 100;
        }

        /// <summary>
        /// First ends the tracked QQ process and its child processes with taskkill, then kills
        /// every remaining process named QQ. Each wait is bounded: 5 s for taskkill, 5 s for the
        /// tracked process and 3 s per other process.
        /// </summary>
        public static void KillQQProcesses()
        {
            Globals.LogDebugMode("UtilityMethod.KillQQProcesses", "START..");

            try
            {
                // Errors in this step are logged under the ".tree" tag, and the name-based sweep
                // below still runs.
                if (Globals.QQProcess != null && !Globals.QQProcess.HasExited)
                {
                    var psi = new ProcessStartInfo
                    {
                        FileName = "taskkill",
                        Arguments = string.Format("/F /T /PID {0}", Globals.QQProcess.Id),
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                    Process? killer = Process.Start(psi);
                    // Process.Start may return null, hence the null-conditional calls.
                    killer?.WaitForExit(5000);
                    killer?.Dispose();
                    Globals.QQProcess.WaitForExit(5000);
                }
            }
            catch (Exception ex)
            {
                Globals.LogError("UtilityMethod.KillQQProcesses.tree", ex.Message);
            }

            // Also kill any other QQ processes that might be running
            foreach (Process p in Process.GetProcessesByName("QQ"))
            {
                try
                {
                    p.Kill();
                    p.WaitForExit(3000);
                }
                catch (Exception) { }
                finally
                {
                    p.Dispose();
                }
            }
            Globals.LogDebugMode("UtilityMethod.KillQQProcesses", "END!");
        }

        /// <summary>
        /// Makes up to 10 delete attempts. After each failure it sleeps 500 ms, and after the first
        /// and fourth failures it also kills QQ processes. The tenth failure is only logged, with
        /// no sleep, so at most nine sleeps (4.5 s) occur, plus the kill waits.
        /// </summary>
        public static void DeleteAppAsar()
        {
            if (!Globals.ProtectAsar)
            {
                return;
            }

            Globals.LogDebugMode("UtilityMethod.DeleteAppAsar", "START..");
            string qqAppAsar = GetAppAsarPath();

            int maxRetries = 10;
            for (int i = 1; i <= maxRetries; i++)
            {
                try
                {
                    // A missing file counts as success, and the loop ends at once.
                    if (File.Exists(qqAppAsar))
                    {
                        File.Delete(qqAppAsar);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if (i >= maxRetries)
                    {
                        Globals.LogError("UtilityMethod.DeleteAppAsar", ex.Message);
                    }
                    else
                    {
                        if (i == 1 || i == 4)
                        {
                            KillQQProcesses();
                        }
                        Thread.Sleep(500);
                    }
                }
            }
            Globals.LogDebugMode("UtilityMethod.DeleteAppAsar", "END!");
        }

        /// <summary>
        /// Schedules removal of the extracted QQ bundle after the kiosk process exits.
        /// </summary>
        /// <remarks>
        /// Waits for the current process to exit, then stops any QQ processes and
        /// removes the restored resource copy.
        /// </remarks>
        public static void ScheduleAsarCleanupOnProcessExit()
        {
            if (!Globals.ProtectAsar)
            {
                return;
            }

            try
            {
                Globals.LogDebugMode("UtilityMethod.ScheduleAsarCleanupOnProcessExit", "START..");
                // This process's ID goes to Wait-Process, so the script blocks until this process
                // has exited.
                int currentProcessId = Process.GetCurrentProcess().Id;
                // Doubling each single quote escapes it inside the PowerShell single-quoted
                // literal; for example, a folder named it's becomes it''s. -LiteralPath keeps
                // wildcard characters in the path from being expanded.
                string appAsarPath = GetAppAsarPath().Replace("'", "''");
                var psi = new ProcessStartInfo
                {
                    FileName = "powershell.exe",
                    Arguments = string.Format(
                        "-NoProfile -NonInteractive -WindowStyle Hidden -Command \"Wait-Process -Id {0} -ErrorAction SilentlyContinue; Get-Process -Name QQ -ErrorAction SilentlyContinue | Stop-Process -Force -ErrorAction SilentlyContinue; Start-Sleep -Milliseconds 800; Remove-Item -LiteralPath '{1}' -Force -ErrorAction SilentlyContinue\"",
                        currentProcessId,
                        appAsarPath),
                    WindowStyle = ProcessWindowStyle.Hidden,
                    CreateNoWindow = true,
                    UseShellExecute = false
                };
                // The returned Process is neither kept nor waited on; the PowerShell process keeps
                // running after this one exits.
                Process.Start(psi);
                Globals.LogDebugMode("UtilityMethod.ScheduleAsarCleanupOnProcessExit", "END!");
            }
            catch (Exception ex)
            {
                Globals.LogError("UtilityMethod.ScheduleAsarCleanupOnProcessExit", ex.Message);
            }
        }
    }


    // ------------------------------------------------------------------
    //  Win32 constants and helper types  (file scope)
    // ------------------------------------------------------------------

    #region Win32 types & constants
    [StructLayout(LayoutKind.Sequential)]
    internal struct PROCESS_INFORMATION
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        internal Int32 X;
        internal Int32 Y;
    }

    /// <summary>
    /// The field order left, top, right, bottom matches the native RECT that GetWindowRect fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Rect
    {
        public Int32 left, top, right, bottom;
    }

    /// <summary>
    /// The flags combine with OR; for example, SMTO_BLOCK | SMTO_ABORTIFHUNG is 0x3.
    /// </summary>
    [Flags]
    public enum SendMessageTimeoutFlags : uint
    {
        SMTO_NORMAL = 0x0,
        SMTO_BLOCK = 0x1,
        SMTO_ABORTIFHUNG = 0x2,
        SMTO_NOTIMEOUTIFNOTHUNG = 0x8
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct KBDLLHOOKSTRUCT
    {
        public int vkCode;
        public int scanCode;
        public int flags;
        public int time;
        public int dwExtraInfo;
    }

    internal delegate bool EnumThreadProc(IntPtr hwnd, IntPtr lParam);
    internal delegate bool EnumDesktopDelegate(string lpszDesktop, IntPtr lParam);
    internal delegate bool EnumWindowsDelegate(IntPtr hWnd, IntPtr lParam);
    /// <summary>
    /// The hook structure is passed by ref, so the native pointer argument is marshalled into a
    /// KBDLLHOOKSTRUCT.
    /// </summary>
    internal delegate IntPtr HookDelegate(int nCode, IntPtr wParam, ref KBDLLHOOKSTRUCT lParam);
    internal delegate void EventDelegate(
        IntPtr hWinEventHook, uint eventType,
        IntPtr hwnd, int idObject, int idChild,
        uint dwEventThread, uint dwmsEventTime);

    /// <summary>
    /// Each value equals the member of the same name in SslProtocols and SecurityProtocolType, so
    /// casting to either type yields that protocol.
    /// </summary>
    internal enum SslProtocolsHack
    {
        Tls = 192,
        Tls11 = 768,
        Tls12 = 3072
    }

    [Flags]
    internal enum SPIF
    {
        NONE = 0x00,
        UPDATEINIFILE = 0x01,
        SENDCHANGE = 0x02,
        /// <summary>
        /// Combines both flags into 0x03.
        /// </summary>
        UPDATEANDCHANGE = SENDCHANGE | UPDATEINIFILE
    }

    internal enum SPI : uint
    {
        GETDESKWALLPAPER = 0x73,
        SETDESKWALLPAPER = 0x14,
        GETWORKAREA = 0x30,
        SETWORKAREA = 0x2F
    }

    /// <summary>
    /// These flags are ORed together; for example, CONTINUOUS | DISPLAY_REQUIRED gives 0x80000002.
    /// </summary>
    [Flags]
    internal enum EXECUTION_STATE : uint
    {
        AWAYMODE_REQUIRED = 0x00000040,
        CONTINUOUS = 0x80000000,
        DISPLAY_REQUIRED = 0x00000002,
        SYSTEM_REQUIRED = 0x00000001
    }
    #endregion
}
