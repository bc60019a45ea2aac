using Microsoft.Win32;
using Xunit;

namespace ValbeDex.Desktop.Classes.Tests
{
    public class KioskModeTests : Sandbox
    {
        const string Policies = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Policies\";
        const string MachineSystem = @"HKEY_LOCAL_MACHINE\" + MachineKey;
        const string GameDVR = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\GameDVR";
        const string Input = @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Input\Settings";

        /// <summary>Presses and releases a key; true when it got through the keyboard hooks.</summary>
        static bool KeyPasses(byte key)
        {
            User32.keybd_event(key, 0, 0, 0);
            bool down = (User32.GetAsyncKeyState(key) & 0x8000) != 0;
            User32.keybd_event(key, 0, 2, 0);
            return down;
        }

        static bool TaskbarVisible()
        {
            return User32.IsWindowVisible(User32.FindWindow("Shell_TrayWnd", null));
        }

        [Fact]
        public void EnableKioskModeLocksTheDesktop()
        {
            UtilityMethod.EnableKioskMode();
            try
            {
                Assert.Equal("1", Registry.GetValue(Policies + "System", "DisableTaskMgr", null));
                Assert.Equal(1, Registry.GetValue(Policies + "System", "HideFastUserSwitching", null));
                Assert.Equal(1, Registry.GetValue(Policies + "Explorer", "NoClose", null));
                Assert.Equal(0xFF, Registry.GetValue(Policies + "Explorer", "NoDriveTypeAutoRun", null));
                Assert.Equal(1, Registry.GetValue(MachineSystem, "HideFastUserSwitching", null));
                Assert.Equal(0, Registry.GetValue(GameDVR, "AppCaptureEnabled", null));
                Assert.Equal(0, Registry.GetValue(Input, "EnableHwkbTextPrediction", null));
                Assert.Equal(0, Registry.GetValue(Input, "EnableHwkbAutocorrection2", null));
                Assert.False(TaskbarVisible());

                Assert.False(KeyPasses(0x5B)); // Windows key
                User32.keybd_event(0xA4, 0, 0, 0); // Alt down
                Assert.False(KeyPasses(0x09)); // Tab
                User32.keybd_event(0xA4, 0, 2, 0);
                Assert.True(KeyPasses(0x41)); // A
            }
            finally
            {
                UtilityMethod.DisableKioskMode();
            }
        }

        [Fact]
        public void EnableKioskModeWithoutTheMachineKeyStillLocksTheDesktop()
        {
            Registry.LocalMachine.DeleteSubKeyTree(MachineKey);
            try
            {
                UtilityMethod.EnableKioskMode();
                Assert.Equal(0xFF, Registry.GetValue(Policies + "Explorer", "NoDriveTypeAutoRun", null));
                Assert.Equal(0, Registry.GetValue(Input, "EnableHwkbAutocorrection2", null));
                Assert.False(TaskbarVisible());
                Assert.False(KeyPasses(0x5B));
            }
            finally
            {
                UtilityMethod.DisableKioskMode();
                Registry.LocalMachine.CreateSubKey(MachineKey).Close();
            }
        }

        [Fact]
        public void DisableKioskModeUndoesIt()
        {
            UtilityMethod.EnableKioskMode();
            UtilityMethod.DisableKioskMode();

            Assert.Null(Registry.GetValue(Policies + "System", "DisableTaskMgr", null));
            Assert.Null(Registry.GetValue(Policies + "Explorer", "NoClose", null));
            Assert.Equal(0x91, Registry.GetValue(Policies + "Explorer", "NoDriveTypeAutoRun", null));
            Assert.Null(Registry.GetValue(MachineSystem, "HideFastUserSwitching", null));
            Assert.Equal(1, Registry.GetValue(GameDVR, "AppCaptureEnabled", null));
            Assert.Equal(1, Registry.GetValue(Input, "EnableHwkbTextPrediction", null));
            Assert.Equal(1, Registry.GetValue(Input, "EnableHwkbAutocorrection2", null));
            Assert.True(TaskbarVisible());
            Assert.True(KeyPasses(0x5B));
        }
    }
}
