using System;
using System.Windows.Forms;
using System.Net;
using System.Drawing;
using System.IO;
using System.Media;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using IWshRuntimeLibrary;
using KlothoTracker.Controller;
using KlothoTracker.Utility;
using KlothoTracker.Windows;

namespace KlothoTracker
{
	/// <summary>
	/// This is the main class for the application KlothoTracker.
	/// This class instantiates all objects in the application and
	/// runs the app.
	/// </summary>
	public class KlothoTrackerMain
	{

		/// <summary>
		/// This is the version of Klotho Tracker running. This string is displayed in the about dialog.
		/// </summary>
		/// <example>
		/// If version 4.1 is running, the value of this string is "4.1".
		/// </example>
		public const string Version = "2.0";

		/// <summary>
		/// The major version number is the <i>first digit</i> in the version description. The version description
		/// is of the form major.minor. The major version number is hence the integer which appears before
		/// the decimal.
		/// </summary>
		public const int MajorVersion = 2;

		/// <summary>
		/// The minor version number is the <i>second digit</i> in the version description. The version description
		/// is of the form major.minor. The minor version number is hence the integer which appears after the decimal.
		/// </summary>
		public const int MinorVersion = 0;

		/// <summary>
		/// This is the website address for Klotho Tracker. Redirects to Klotho Tracker support website.
		/// </summary>
		public const string SupportWebsite = "http://supportsite.example";

		/// <summary>
		/// This is the email address for help with Klotho Tracker.
		/// </summary>
		public const string SupportEmail = "support@supportsite.example";

		/// <summary>
		/// This is the thread which constantly sends pulses to reset the countdowns on the Schedules.
		/// </summary>
		private BackgroundWorker countdownThread;

		/// <summary>
		/// The icon displayed in the taskbar tray.
		/// </summary>
		private NotifyIcon trayIcon;

		/// <summary>
		/// This is the sound played when a notification is displayed.
		/// </summary>
		private SoundPlayer notificationSound;

		/// <summary>
		/// The main window containing the menus and schedules
		/// </summary>
		private Form mainWindow;

		/// <summary>
		/// This is the icon used by Klotho Tracker. It can be changed by replacing the file KlothoIcon.ico with another icon.
		/// The KlothoIcon is displayed on the taskbar tray.
		/// </summary>
		public static Icon KlothoIcon { get; private set; }

		/// <summary>
		/// This is a comprehensive list of all Schedules this client is tracking, indexed by name.
		/// </summary>
		public Controller.SchedulesManager SchedulesManager { get; private set; }

		/// <summary>
		/// This is a comprehensive list of all COGroups this client is tracking, indexed by name.
		/// </summary>
		public Controller.COGroupsManager COGroupsManager { get; private set; }

		/// <summary>
		/// An event which is triggered when the "countdowns" are updated. Triggered once per second.
		/// </summary>
		public event Action OnCountdownUpdate;

		public KlothoTrackerMain()
		{
			this.SchedulesManager = new Controller.SchedulesManager(this);
			this.COGroupsManager = new Controller.COGroupsManager(this);
			this.CheckForUpdates ();
		}

		/// <summary>
		/// Execute this method to run Klotho Tracker.
		/// 
		/// This method takes a <code>string[]</code> argument which is equal to the
		/// arguments given to the program on execution. If the first argument is "-m",
		/// Klotho Tracker starts without showing the main window.
		/// </summary>
		/// <example>
		/// An example execution that starts minimized is: .\KlothoTracker.exe -m
		/// </example>
		/// <param name="args">
		/// The arguments given to Klotho Tracker upon execution.
		/// </param>
		public void Run(string[] args)
		{
			bool shouldStartMinimized = false;
			if (args.Length > 0) {
				if (args [0] == "-m") {
					shouldStartMinimized = true;
				}
			}

			try {
				Logging.Log("Klotho Tracker Ver. " + Version);

				try {
					KlothoIcon = new Icon("KlothoIcon.ico");
				}
				catch {
					Logging.Log("Failed to load the Klotho Icon.", LogLevel.ERROR);
				}

				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				Logging.Log("Initializing tray.");
				initializeTray();

				Logging.Log("Initializing main window.");
				mainWindow = new MainWindow(this);

				Logging.Log("Reading files.");
				COGroupsManager.ReadCOGroupsFile();
				COGroupsManager.ReadFiltersFile();
				SchedulesManager.ReadSchedulesFileAsync();

				Logging.Log("Starting the countdown thread.");
				startCountdownThread();

				if (Properties.Settings.Default.CheckUpdatesOnStartup) {
					Logging.Log("Starting the update checker thread.");
					this.startUpdateCheckerThread ();
				}

				Logging.Log("Running.");
				if (shouldStartMinimized) {
					// Start without showing the main window.
					Application.Run ();
				} else {
					Application.Run (mainWindow);
				}

				SetRunOnStartup (Properties.Settings.Default.RunOnStartup);

				if (mainWindow != null) {
					mainWindow.Dispose();
				}

				trayIcon.Dispose();

				Logging.Dispose();
			}
			catch (Exception exception) {
				Logging.Log("Unfortunately, Klotho Tracker has crashed.", LogLevel.FATAL);
				Logging.Log (exception.Message, LogLevel.FATAL);
				Logging.Log (exception.StackTrace, LogLevel.FATAL);
				MessageBox.Show ("Unfortunately, Klotho Tracker has crashed. Please send a problem report to " + SupportEmail + " along with your " + Logging.LogFilePath + " file.");
			}
		}

		public void ShowTrayMessage(string title, string message, int duration, bool playSound = true)
		{
			if (Properties.Settings.Default.Notifications) {
				trayIcon.ShowBalloonTip (duration, title, message, ToolTipIcon.None);

				// Play notification sound
				if (Properties.Settings.Default.NotificationSound) {
					if (playSound && notificationSound != null) {
						notificationSound.Play ();
					}
				}
			}
		}

		public void SetRunOnStartup(bool runOnStartup)
		{
			string windowsStartupFolder = Environment.GetFolderPath (Environment.SpecialFolder.Startup);
			string klothoExecutableFullPath = Assembly.GetExecutingAssembly ().Location;
			string klothoStartupShortcutFullPath = Path.Combine (windowsStartupFolder, "Klotho Tracker.lnk");

			if (runOnStartup) {
				// Shortcut already exists
				if (System.IO.File.Exists (klothoStartupShortcutFullPath)) {
					return;
				}

				WshShell shell = new WshShell ();
				IWshShortcut link = (IWshShortcut)shell.CreateShortcut (klothoStartupShortcutFullPath);
				link.Description = "Shortcut to Klotho Tracker";
				link.IconLocation = Path.Combine (Directory.GetCurrentDirectory (), "KlothoIcon.ico");
				link.TargetPath = klothoExecutableFullPath;
				link.WorkingDirectory = Directory.GetCurrentDirectory ();
				link.Arguments = "-m";
				link.Save ();
			} else {
				System.IO.File.Delete (klothoStartupShortcutFullPath);
			}
		}

		/// <summary>
		/// Checks for updates to the software.
		/// 
		/// Specifically, it will download a file from the support website that holds the major version,
		/// the minor version, the download address and whether a manual download is required, one per line.
		/// </summary>
		/// <returns>
		/// The result of the check, which tells whether a newer version is available.
		/// </returns>
		public CheckForUpdateResult CheckForUpdates ()
		{
			var request = WebRequest.Create("http://supportsite.example/software/versions/klotho_tracker.txt");
			Stream dataStream = null;
			try {
				var response = request.GetResponse();
				dataStream = response.GetResponseStream();
			} catch (Exception e) {
				KlothoTrackerError.SetMessage(e.Message);
				return CheckForUpdateResult.Failed;
			}
			var streamReader = new StreamReader(dataStream);

			int retVersionMajor;
			int retVersionMinor;
			string downloadURL;
			bool manualDownloadRequired;

			try {
				retVersionMajor = int.Parse (streamReader.ReadLine ());
				retVersionMinor = int.Parse (streamReader.ReadLine ());
				downloadURL = streamReader.ReadLine ();
				manualDownloadRequired = streamReader.ReadLine () == "1";
			} catch (Exception e) {
				streamReader.Dispose ();

				KlothoTrackerError.SetMessage(e.Message);
				return CheckForUpdateResult.Failed;
			}

			streamReader.Dispose ();

			return new CheckForUpdateResult ()
			{
				Success = true,
				ShouldUpdate = (retVersionMajor > KlothoTrackerMain.MajorVersion || (retVersionMajor == KlothoTrackerMain.MajorVersion && retVersionMinor > KlothoTrackerMain.MinorVersion)),
				VersionText = retVersionMajor.ToString() + "." + retVersionMinor.ToString(),
				RetrievedMajorVersion = retVersionMajor,
				RetrievedMinorVersion = retVersionMinor,
				DownloadUrl = downloadURL,
				ManualDownloadRequired = manualDownloadRequired
			};
		}

		public void UpdateKlothoTracker(string downloadURL)
		{
			Logging.Log ("Updating Klotho Tracker. Shutting down.");

			if (mainWindow != null) {
				mainWindow.Dispose ();
			}
			// Started with -m, the message loop runs without the main window, so disposing it does not end the loop.
			Application.ExitThread ();

			Process.Start("KlothoTrackerUpdater.exe", downloadURL);
		}

		private void initializeTray()
		{
			try {
				this.notificationSound = new SoundPlayer("notification_sound.wav");
				this.notificationSound.Load();
			}
			catch {
				this.notificationSound = null;
			}

			// Initialize Tray
			ContextMenu trayMenu = new ContextMenu();
			trayMenu.MenuItems.Add("Exit", (sender, eventArgs) => {
				// Not Application.Exit, which Mono lets MainWindow.OnClosing cancel once the window exists.
				Application.ExitThread();
			});

			trayIcon = new NotifyIcon();
			trayIcon.Text = "Klotho Tracker";
			if (KlothoIcon != null) {
				trayIcon.Icon = KlothoIcon;
			}

			trayIcon.ContextMenu = trayMenu;
			trayIcon.MouseDoubleClick += (sender, eventArgs) => {
				if (mainWindow != null) {
					mainWindow.Visible = true;
				}
			};
			trayIcon.Visible = true;
		}

		private void startUpdateCheckerThread()
		{
			BackgroundWorker updateThread = new BackgroundWorker ();
			CheckForUpdateResult result = null;
			updateThread.DoWork += (object sender, DoWorkEventArgs args) => {
				result = CheckForUpdates();
			};
			updateThread.RunWorkerCompleted += (object sender, RunWorkerCompletedEventArgs args) => {
				if (!result.Success) {
					return;
				}

				if (result.ShouldUpdate) {
					ShowTrayMessage("Update Available", "A new version of Klotho Tracker is available."
								  + "\nClick \"Help -> Check for Updates\" to update.", 5000, false);
				}
			};
			updateThread.RunWorkerAsync ();
		}

		/// <summary>
		/// Starts the countdown thread, which waits one second, then raises OnCountdownUpdate
		/// and starts itself again.
		/// </summary>
		private void startCountdownThread()
		{
			if (countdownThread == null) {
				countdownThread = new BackgroundWorker ();
				countdownThread.DoWork += (sender, args) => { this.countdownFunc(args); };
				countdownThread.RunWorkerCompleted += (sender, args) => { this.countdownCallback(args); };
			}

			countdownThread.RunWorkerAsync ();
		}

		private void countdownFunc(System.ComponentModel.CancelEventArgs args)
		{
			System.Threading.Thread.Sleep (1000);
		}

		private void countdownCallback(System.ComponentModel.RunWorkerCompletedEventArgs args)
		{
			if (args.Cancelled) {
				return;
			}

			// Send pulse to all the events to update.
			if (OnCountdownUpdate != null) {
				OnCountdownUpdate ();
			}

			startCountdownThread ();
		}
	}
}
