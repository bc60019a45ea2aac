namespace ValbeDex.Desktop.Classes
{
    /// <summary>Hides and shows the Windows taskbar window.</summary>
    internal static class Taskbar
    {
        public static void Hide()
        {
            User32.ShowWindow(User32.FindWindow("Shell_TrayWnd", null), 0); // SW_HIDE
        }

        public static void Show()
        {
            User32.ShowWindow(User32.FindWindow("Shell_TrayWnd", null), 5); // SW_SHOW
        }
    }
}
