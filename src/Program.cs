using System;
using System.Windows.Forms;

namespace ValbeDex.Desktop.Classes
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
