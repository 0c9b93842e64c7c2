/*
 * Entry point that lets only one copy run at a time. It names a system mutex after the assembly's
 * GUID attribute and exits with a message if that mutex is already held; otherwise it starts the
 * main controller.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using KlothoTracker.Controller;

using static System.Windows.Forms.MessageBox;

namespace KlothoTracker
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Get the GUID of the application
            Assembly assembly = Assembly.GetExecutingAssembly();
            var attributes = assembly.GetCustomAttributes(typeof(GuidAttribute), false);
            GuidAttribute guid = (GuidAttribute)attributes.GetValue(0);
            string appGUID = guid.Value;

            // The Global\ prefix makes the mutex visible across user sessions. WaitOne(0) tests it
            // without waiting, and the using block holds it until Run returns.
            using (Mutex mutex = new Mutex(false, @"Global\" + appGUID))
            {
                // Check if another instance is already running
                if (!mutex.WaitOne(0, false))
                {
                    Show(@"Klotho Tracker is already running. Click on the tray icon to open it.");
                    return;
                }

                // Start the real application now
                KlothoTrackerMain mainController = new KlothoTrackerMain();
                mainController.Run(args);
            }
        }
    }
}
