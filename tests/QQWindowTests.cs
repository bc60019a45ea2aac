using System;
using System.Diagnostics;
using Xunit;

namespace ValbeDex.Desktop.Classes.Tests
{
    public class QQWindowTests : Sandbox
    {
        [Fact]
        public void BringQQWindowToFrontFocusesQQAndStoresItsWindow()
        {
            IntPtr qqWindow, otherWindow;
            using (Process other = StartWindow("stubwindow", "Other", out otherWindow))
            using (Process qq = StartWindow("app/QQ.exe", "QQ", out qqWindow))
            {
                try
                {
                    User32.SetForegroundWindow(otherWindow);
                    UtilityMethod.BringQQWindowToFront();
                    Assert.Equal(qqWindow, User32.GetForegroundWindow());
                    Assert.Equal(qqWindow, Globals.QQAppWindowHandle);

                    // With no QQ window, nothing changes.
                    qq.Kill();
                    qq.WaitForExit();
                    Globals.QQAppWindowHandle = IntPtr.Zero;
                    User32.SetForegroundWindow(otherWindow);
                    UtilityMethod.BringQQWindowToFront();
                    Assert.Equal(otherWindow, User32.GetForegroundWindow());
                    Assert.Equal(IntPtr.Zero, Globals.QQAppWindowHandle);
                }
                finally
                {
                    other.Kill();
                    if (!qq.HasExited) qq.Kill();
                }
            }
        }
    }
}
