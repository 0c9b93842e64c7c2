using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using KlothoTracker.Controller;
using KlothoTracker.Windows;
using Xunit;

// The tests share the working folder, the settings and the one UI thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KlothoTracker.Tests
{
    /// <summary>
    /// Runs test bodies on one UI thread, which owns every window the tests open and pumps their
    /// events. BackgroundWorkers started there report back to it, and xunit does not wait for them
    /// (Logging's never ends).
    /// </summary>
    static class Ui
    {
        /// <summary>The folder both programs build into.</summary>
        public static readonly string BuildOutput = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../bin"));

        /// <summary>The log of the whole test run, opened by the first entry.</summary>
        public static string LogFile;

        static BlockingCollection<Action> work;

        public static void Run(Action body)
        {
            if (work == null)
            {
                work = new BlockingCollection<Action>();
                Thread thread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    foreach (Action action in work.GetConsumingEnumerable())
                        action();
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                Run(() =>
                {
                    Properties.Settings.Default.Reset();
                    StartLogging();
                });
            }

            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            failure?.Throw();
        }

        /// <summary>Starts the log of the test run anew, in a fresh folder.</summary>
        public static void StartLogging()
        {
            typeof(Logging).GetField("_logging", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            LogFile = Path.Combine(NewFolder(), Logging.LogFilePath);
            Logging.Log("Tests started.");
        }

        /// <summary>
        /// A fresh folder, made the working folder, holding the given files (name, content, ...).
        /// </summary>
        public static string NewFolder(params string[] files)
        {
            string folder = Path.Combine(Path.GetTempPath(), "klotho-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            for (int i = 0; i < files.Length; i += 2)
                File.WriteAllText(files[i], files[i + 1]);
            return folder;
        }

        /// <summary>Pumps the UI thread's events until the condition holds.</summary>
        public static void Pump(Func<bool> until, int seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!until())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out.");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>Reads a file that a program may still hold open for writing.</summary>
        public static string ReadShared(string path)
        {
            if (!File.Exists(path))
                return "";
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Runs the action, which shows a message box, and answers the box with the given button.
        /// </summary>
        public static void AnswerMessageBox(string button, Action action)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, args) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    timer.Stop();
                    box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
                }
            };
            timer.Start();
            try
            {
                action();
                Assert.False(timer.Enabled, "No message box was shown.");
            }
            finally
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// Kills the programs started in the folder: they carry its settings folder in their
        /// environment.
        /// </summary>
        public static void KillProgramsOf(string folder)
        {
            foreach (string process in Directory.GetDirectories("/proc"))
            {
                try
                {
                    int id = int.Parse(Path.GetFileName(process));
                    if (id != Process.GetCurrentProcess().Id && File.ReadAllText(process + "/environ").Contains(folder))
                        Process.GetProcessById(id).Kill();
                }
                catch (Exception) { }
            }
        }

        public static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Form form, string button)
        {
            Control<Button>(form, button).PerformClick();
        }

        /// <summary>Raises the control's Click event, as a click of the mouse does.</summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static object Private(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static void CopyBuildOutput()
        {
            foreach (string file in Directory.GetFiles(BuildOutput))
                File.Copy(file, Path.GetFileName(file));
        }

        /// <summary>
        /// Starts a program of the build output, copied into a fresh folder that holds the given
        /// files, with its own settings.
        /// </summary>
        public static Process StartProgram(string program, string arguments, params string[] files)
        {
            string folder = NewFolder(files);
            CopyBuildOutput();
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + program + "\" " + arguments);
            start.WorkingDirectory = folder;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(folder, "settings");
            Process process = Process.Start(start);
            process.StandardInput.Close();
            return process;
        }
    }

    /// <summary>
    /// The tracker as KlothoTrackerMain.Run joins it, without the message loop: the tray, the main
    /// window and the three files of a fresh working folder.
    /// </summary>
    class Tracker : IDisposable
    {
        public KlothoTrackerMain Main = new KlothoTrackerMain();
        public MainWindow Window;
        public int Notices;

        public Tracker(string cogroups, string filters, string schedules)
        {
            Ui.NewFolder("cogroups.txt", cogroups, "filters.txt", filters, "schedules.txt", schedules);
            Invoke("initializeTray");
            ((NotifyIcon)Ui.Private(Main, "trayIcon")).BalloonTipShown += (sender, args) => Notices++;
            Window = new MainWindow(Main);
            bool loaded = false;
            Main.SchedulesManager.OnScheduleChanged += () => loaded = true;
            Main.COGroupsManager.ReadCOGroupsFile();
            Main.COGroupsManager.ReadFiltersFile();
            Main.SchedulesManager.ReadSchedulesFileAsync();
            Window.Show();
            Ui.Pump(() => loaded);
            Tick();
        }

        /// <summary>One pulse of the countdown thread.</summary>
        public void Tick()
        {
            ((Action)Ui.Private(Main, "OnCountdownUpdate"))();
            Application.DoEvents();
        }

        /// <summary>The rows the main window shows, top to bottom.</summary>
        public List<SchedulePanel> Rows
        {
            get { return ((IList<SchedulePanel>)Ui.Private(Window, "panels")).Where(row => row.GetPanel.Visible).ToList(); }
        }

        /// <summary>Clicks an item of the main window's menu and returns the window it opened.</summary>
        public T Open<T>(string menuItem) where T : Form
        {
            ((ToolStripMenuItem)Ui.Private(Window, menuItem)).PerformClick();
            T window = Window.OwnedForms.OfType<T>().Last();
            Application.DoEvents();
            return window;
        }

        public void Invoke(string method)
        {
            typeof(KlothoTrackerMain).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Main, null);
        }

        public void Dispose()
        {
            Properties.Settings.Default.Reset();
            Window.Dispose();
            ((NotifyIcon)Ui.Private(Main, "trayIcon")).Dispose();
        }
    }
}
