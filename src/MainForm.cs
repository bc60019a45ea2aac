using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ValbeDex.Desktop.Classes
{
    /// <summary>
    /// The kiosk session: a plain full-screen window that turns kiosk mode on, starts QQ and keeps
    /// it in front, and undoes it all when QQ ends.
    /// </summary>
    class MainForm : Form
    {
        readonly Timer FrontTimer = new Timer { Interval = 1000 };

        public MainForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            Load += MainForm_Load;
            FormClosed += MainForm_FormClosed;
            FrontTimer.Tick += FrontTimer_Tick;
        }

        async void MainForm_Load(object sender, EventArgs e)
        {
            Globals.MainFormWindowHandle = Handle;
            EdgeGestureUtil.DisableEdgeGestures(Handle, true);
            UtilityMethod.EnableKioskMode();
            await UtilityMethod.SetDefaultLockScreen();
            UtilityMethod.RestoreAppAsar();
            UtilityMethod.ScheduleAsarCleanupOnProcessExit();

            string qqDir = Path.Combine(Application.StartupPath, "app");
            Globals.QQProcess = Process.Start(new ProcessStartInfo(Path.Combine(qqDir, "QQ.exe"))
            {
                WorkingDirectory = qqDir,
                UseShellExecute = false
            });
            FrontTimer.Start();
        }

        void FrontTimer_Tick(object sender, EventArgs e)
        {
            if (UtilityMethod.IsQQProcessRunning())
            {
                UtilityMethod.BringQQWindowToFront();
            }
            else
            {
                Close();
            }
        }

        void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            FrontTimer.Stop();
            UtilityMethod.KillQQProcesses();
            UtilityMethod.DeleteAppAsar();
            UtilityMethod.DisableKioskMode();
        }
    }
}
