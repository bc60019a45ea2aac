using System;
using System.Runtime.InteropServices;

namespace ValbeDex.Desktop.Classes
{
    /// <summary>
    /// A low-level keyboard hook that swallows the keys that leave a kiosk: the Windows keys,
    /// Alt+Tab, Alt+Esc, Ctrl+Esc and Alt+F4. Every other key goes on to the next hook.
    /// </summary>
    internal class KeyboardFilter : IDisposable
    {
        // The delegate is kept in a field so that the hook does not call a collected delegate.
        readonly HookDelegate HookProc;
        readonly IntPtr Hook;

        public KeyboardFilter()
        {
            HookProc = Filter;
            Hook = User32.SetWindowsHookEx(13, HookProc, // WH_KEYBOARD_LL
                Marshal.GetHINSTANCE(typeof(KeyboardFilter).Module), 0);
        }

        IntPtr Filter(int nCode, IntPtr wParam, ref KBDLLHOOKSTRUCT lParam)
        {
            if (nCode >= 0)
            {
                bool alt = (User32.GetAsyncKeyState(0x12) & 0x8000) != 0;  // VK_MENU
                bool ctrl = (User32.GetAsyncKeyState(0x11) & 0x8000) != 0; // VK_CONTROL
                switch (lParam.vkCode)
                {
                    case 0x5B: // VK_LWIN
                    case 0x5C: // VK_RWIN
                        return (IntPtr)1;
                    case 0x09: // VK_TAB
                    case 0x73: // VK_F4
                        if (alt) return (IntPtr)1;
                        break;
                    case 0x1B: // VK_ESCAPE
                        if (alt || ctrl) return (IntPtr)1;
                        break;
                }
            }
            return User32.CallNextHookEx(Hook, nCode, wParam, ref lParam);
        }

        public void Dispose()
        {
            User32.UnhookWindowsHookEx(Hook);
        }
    }
}
