using System;
using System.Windows.Forms;
using KlothoTracker.Windows;

namespace Klotho_Tracker
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both must run before any window is created, or they have no effect.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the main window closes.
            Application.Run(new MainWindow());
        }
    }
}
