using System.Runtime.InteropServices;

namespace ValbeDex.Desktop.Classes
{
    internal static class Kernel32
    {
        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();
    }
}
