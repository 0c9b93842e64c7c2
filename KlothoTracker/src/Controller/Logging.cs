using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using KlothoTracker.Utility;

namespace KlothoTracker.Controller
{
	/// <summary>
	/// Enumeration of LogLevel, which specifies minimum warning level in Logging functions.
	/// </summary>
	public enum LogLevel
	{
		DEBUG,
		INFO,
		WARNING,
		ERROR,
		FATAL,

		MaxTextLength = 7
	}

	/// <summary>
	/// This class implements a logging stream. It has one instance which can be dereferenced from any function
	/// and used to log information.
	/// </summary>
	public class Logging
	{
		/// <summary>
		/// The path to the logging file for Klotho Tracker.
		/// </summary>
		public const string LogFilePath = "klothotracker.log";

		/// <summary>
		/// The amount of time to sleep the logging thread if no entries are in the log queue.
		/// </summary>
		public const int LoggingThreadSleepTime = 1000;

		/// <summary>
		/// This is the single instance for the Logging class.
		/// </summary>
		private static Logging _logging;

		/// <summary>
		/// This flag is false by default, but is set to true if the logging should be stopped. Logging
		/// is stopped when it is disabled in the settings, when the log file cannot be opened,
		/// when an entry cannot be queued or written, or when the logger is disposed.
		/// </summary>
		private bool stopLogging;

		/// <summary>
		/// The stream to write log entries to.
		/// </summary>
		private StreamWriter logFile;

		/// <summary>
		/// The queue of entries to write in the log.
		/// </summary>
		private ConcurrentQueue<string> logQueue;

		/// <summary>
		/// The logging level to write entries at. Entries below this logging level will be ignored.
		/// </summary>
		private LogLevel currentLogLevel;

		/// <summary>
		/// The thread for logging entries.
		/// </summary>
		private BackgroundWorker loggingThread;

		private Logging()
		{}

		/// <summary>
		/// Write a message to the log at the INFO log level.
		/// </summary>
		/// <param name="message">The log entry.</param>
		public static void Log(string message)
		{
			logging.log (message, LogLevel.INFO);
		}

		/// <summary>
		/// Write a message to the log at the given log level.
		/// </summary>
		/// <param name="message">The log entry.</param>
		/// <param name="logLevel">The logging level.</param>
		public static void Log(string message, LogLevel logLevel)
		{
			logging.log (message, logLevel);
		}

		public static void LogAndMessageBox(string message, LogLevel logLevel)
		{
			Logging.Log (message, logLevel);
			System.Windows.Forms.MessageBox.Show (message);
		}

		/// <summary>
		/// Attempts to dispose of the logger. This should be called before the program exits
		/// so that the log file finishes writing to disk.
		/// </summary>
		public static void Dispose()
		{
			logging.dispose ();
		}

		/// <summary>
		/// Returns a reference to the logging instance, creating and initializing it on first use.
		/// </summary>
		/// <value>The logging.</value>
		private static Logging logging
		{
			get {
				if (_logging == null) {
					_logging = new Logging ();
					_logging.initialize ();
				}

				return _logging;
			}
		}

		/// <summary>
		/// Initialize the logger. Sets log level, opens the file, and starts asynchronous logging thread.
		/// </summary>
		private void initialize()
		{
			if (!Properties.Settings.Default.Logging) {
				this.stopLogging = true;
				return;
			}

			this.stopLogging = false;
			this.currentLogLevel = LogLevel.INFO;

			try {
				logFile = new StreamWriter (LogFilePath);
				logFile.AutoFlush = false;
				logQueue = new ConcurrentQueue<string> ();

				loggingThread = new BackgroundWorker ();
				loggingThread.WorkerSupportsCancellation = true;
				loggingThread.DoWork += loggingThreadFunc;
				loggingThread.RunWorkerAsync ();
			}
			catch {
				this.stopLogging = true;
			}
		}

		private void log(string message, LogLevel logLevel)
		{
			if (!Properties.Settings.Default.Logging) {
				return;
			}

			if (stopLogging) {
				return;
			}

			if (logLevel < currentLogLevel) {
				return;
			}

			try {
				string time = DateTime.Now.TimeOfDay.ToString ();
				int fractionIndex = time.LastIndexOf ('.');
				if (fractionIndex >= 0) {
					time = time.Substring (0, fractionIndex);
				}

				string levelString = logLevel.ToString ();
				for (int i = levelString.Length; i < (int)LogLevel.MaxTextLength; i++) {
					levelString = levelString + ' ';
				}

				logQueue.Enqueue(time + ": " + levelString + " " + message);
			}
			catch {
				this.stopLogging = true;
			}
		}

		private void dispose()
		{
			if (loggingThread != null) {
				loggingThread.CancelAsync ();
				loggingThread.Dispose ();
			}
			if (logFile != null) {
				// Under the logging thread's lock, so the file is closed between its writes, after the
				// entries still queued.
				lock (logQueue) {
					string s;
					while (logQueue.TryDequeue (out s)) {
						logFile.WriteLine (s);
					}
					logFile.Flush ();
					logFile.Dispose ();
				}
			}
			this.stopLogging = true;
		}

		private void loggingThreadFunc(object sender, DoWorkEventArgs args)
		{
			while (!loggingThread.CancellationPending) {
				if (logQueue.IsEmpty) {
					System.Threading.Thread.Sleep (LoggingThreadSleepTime);
				}

				lock (logQueue) {
					// Cancelled by dispose, which writes what is left and closes the file.
					if (loggingThread.CancellationPending) {
						return;
					}

					string s;
					while (logQueue.TryDequeue (out s)) {
						try {
							logFile.WriteLine (s);
						}
						catch {
							this.stopLogging = true;
							return;
						}
					}

					logFile.Flush ();
				}
			}
		}
	}
}
