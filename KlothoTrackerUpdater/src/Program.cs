/*
 * Updates an installed Klotho Tracker in place from a download URL given as the first argument.
 * Main runs a fixed sequence: wait for running Klotho Tracker processes to exit, copy the three
 * user text files aside, download the archive into a temporary folder, extract it and copy its
 * files over the current directory, copy the saved text files back, delete the temporary folder
 * and start the new executable. A failed download or extraction prints the error, waits for Enter
 * and ends the run before any backups are returned. All paths are relative, so the updater must
 * run with the application's folder as its working directory.
 */
using SevenZip;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace KlothoTrackerUpdater
{
	internal class Program
	{
		// Constants

		// File names.
		private const string DownloadedFileName = "new version.rar";

		// Directories
		private const string TemporaryDirectory = "temp";

		// Backup file names.
		private const string SchedulesFile = "schedules.txt";
		private const string COGroupsFile  = "cogroups.txt";
		private const string FiltersFile   = "filters.txt";

		/// <summary>
		/// Copies are placed next to the originals and are not deleted after the update, so each
		/// run overwrites those of the last run.
		/// </summary>
		private const string SchedulesFileBackup = "schedules_backup.txt";
		private const string COGroupsFileBackup  = "cogroups_backup.txt";
		private const string FiltersFileBackup   = "filers_backup.txt";

		// Methods

		// Main

		private static void Main(string[] args)
		{
			// Check if the URL has been provided.
			if(args.Length == 0)
			{
				Console.WriteLine("Invalid number of arguments.");
				Console.WriteLine("Press any key to exit.");
				Console.ReadLine();
				return;
			}

			// Wait until all other instances of Klotho Tracker have terminated.
			Process[] processes = Process.GetProcessesByName("Klotho Tracker");
			// Each found process is waited on in turn; Main only goes on once all of them have
			// exited, so no file of the program is replaced while it is running.
			Console.WriteLine("Found " + processes.Length + " instances of Klotho Tracker.");
			foreach(Process process in processes)
			{
				process.WaitForExit();
			}
			Console.WriteLine("All instances of Klotho Tracker have been terminated.");

			// Backup custom .txt files.
			Console.Write("Backing up files...");
			// Backup problems are only logged, so the update goes ahead even if no user file could
			// be saved.
			backupFiles();
			Console.WriteLine("Done.");

			// Create temporary directory.
			Directory.CreateDirectory(TemporaryDirectory);

			// Download the new version.
			Console.WriteLine("Downloading the new version.");
			try
			{
				downloadKlothoTracker(args[0]);
			}
			catch(Exception exception)
			{
				Console.WriteLine("Failed to download the new version.");
				Console.WriteLine(exception.Message);
				Console.WriteLine("Press any key to exit.");
				Console.ReadLine();

				return;
			}
			Console.WriteLine("Done.");

			// Extract the new version.
			Console.WriteLine("Extracting.");
			try
			{
				extractNewVersion();
			}
			catch(Exception exception)
			{
				Console.WriteLine("Failed to extract the new version.");
				Console.WriteLine(exception.Message);
				Console.WriteLine("Press any key to exit.");
				Console.ReadLine();

				return;
			}
			Console.WriteLine("Done.");

			// Return backups.
			Console.WriteLine("Returning backups.");
			returnBackups();
			Console.WriteLine("Done");

			// Clean up.
			Console.WriteLine("Cleaning up");
			// Removing the temporary folder recursively also removes the downloaded archive, which
			// is stored inside it.
			Directory.Delete(TemporaryDirectory, true);
			try
			{
				// A failure here is reported but does not stop the update, so the new version is
				// still started.
				File.Delete(DownloadedFileName);
			}
			catch(Exception exception)
			{
				Console.WriteLine("Failed to delete the downloaded file.");
				Console.WriteLine(exception.Message);
				Console.WriteLine("Press any key to continue.");
				Console.ReadLine();
			}
			Console.WriteLine("Update finished.");

			// Start the updated version of Klotho Tracker.
			Console.WriteLine("Starting Klotho Tracker.");
			// Resolved against the working directory, the same folder the extracted files were
			// copied into.
			Process.Start("Klotho Tracker.exe");
		}

		// Private methods

		// Backup all custom .txt files.
		private static void backupFiles()
		{
			// 1. Backup schedules
			if(File.Exists(SchedulesFile))
			{
				// Copying with overwrite set replaces a backup left by an earlier run.
				try
				{
					File.Copy(SchedulesFile, SchedulesFileBackup, true);
				}
				catch(Exception exception)
				{
					Console.WriteLine("Failed to backup the schedules file: " + exception.Message);
				}
			}
			else
			{
				Console.WriteLine("No schedules file found.");
			}

			// 2. Backup CO groups.
			if(File.Exists(COGroupsFile))
			{
				try
				{
					File.Copy(COGroupsFile, COGroupsFileBackup, true);
				}
				catch(Exception exception)
				{
					Console.WriteLine("Failed to backup the CO groups file: " + exception.Message);
				}
			}
			else
			{
				Console.WriteLine("No CO groups file found.");
			}

			// 3. Backup filters.
			if(File.Exists(FiltersFile))
			{
				try
				{
					File.Copy(FiltersFile, FiltersFileBackup, true);
				}
				catch(Exception exception)
				{
					Console.WriteLine("Failed to backup the filters file: " + exception.Message);
				}
			}
			else
			{
				Console.WriteLine("No filters file found.");
			}
		}

		// Download the new version.
		private static void downloadKlothoTracker(String uri)
		{
			// 1. Download the latest version.
			WebClient webClient = new WebClient();

			bool firstTime = true;
			Lock consoleLock = new Lock();
			// The lambdas capture these locals, so the handlers can update them by ref and the
			// polling loop below sees the changes.
			webClient.DownloadProgressChanged += (sender, e) => webClient_DownloadProgressChanged(ref firstTime, consoleLock, sender, e);

			bool finished = false;
			Exception error = null;
			webClient.DownloadFileCompleted   += (sender, e) => webClient_DownloadFileCompleted(ref finished, ref error, sender, e);

			// The asynchronous call returns at once; completion is signalled through the finished
			// flag.
			webClient.DownloadFileAsync(new Uri(uri), Path.Combine(TemporaryDirectory, DownloadedFileName));

			// Blocks the main thread by polling every 100 ms until the completion handler has set
			// finished.
			while(!finished)
			{
				Thread.Sleep(100);
			}

			webClient.Dispose();

			// A download that failed is reported by Main, which then stops.
			if(error != null)
			{
				// The exception stored by the completion handler is rethrown here so that Main's
				// catch reports it.
				throw error;
			}
		}

		private static void extractNewVersion()
		{
			// 1. Open the compressed archive, which is closed again when the extraction ends or fails.
			using(Stream fileStream = File.OpenRead(Path.Combine(TemporaryDirectory, DownloadedFileName)))
			{
				// 2. Extract it.
				SevenZipExtractor sevenZipExtractor = new SevenZipExtractor(fileStream);
				// The extracted contents go into the same temporary folder that holds the archive.
				sevenZipExtractor.ExtractArchive(TemporaryDirectory);
			}

			// 3. Move extracted files to the current directory.
			String[] directories = Directory.GetDirectories(TemporaryDirectory);

			// 3.1. If the archive is empty then something is wrong.
			if(directories.Length == 0)
			{
				// directories[0] below needs at least one folder, so an archive with no top-level
				// folder is treated as a failure.
				throw new Exception("No directory found in temporary folder.");
			}

			// 3.2. Each directory in the archive should contain only the new version of Klotho Tracker.
			foreach(String sourceFilePath in Directory.GetFiles(directories[0]))
			{
				String destinationFileName = Path.GetFileName(sourceFilePath);

				// Files named like the user files are not copied, so an archive holding "Klotho
				// Tracker.exe" and "filters.txt" only replaces the executable. Only files at the
				// top level of the first folder are copied; its subfolders are ignored.
				if(destinationFileName != SchedulesFile && destinationFileName != COGroupsFile && destinationFileName != FiltersFile)
				{
					String destinationFilePath = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + destinationFileName;

					File.Copy(sourceFilePath, destinationFilePath, true);
				}
			}
		}

		// Restore backups
		private static void returnBackups()
		{
			// 1. Return schedules.
			if(File.Exists(SchedulesFileBackup))
			{
				try
				{
					// Writes the saved copy back over the current file so the user's data survives
					// the update.
					File.Copy(SchedulesFileBackup, SchedulesFile, true);
				}
				catch(Exception exception)
				{
					Console.WriteLine("Failed to return the backup of the schedules file: " + exception.Message);
				}
			}
			else
			{
				Console.WriteLine("No backup of the schedules file found.");
			}

			// 2. Return CO groups.
			if(File.Exists(COGroupsFileBackup))
			{
				try
				{
					File.Copy(COGroupsFileBackup, COGroupsFile, true);
				}
				catch(Exception exception)
				{
					Console.WriteLine("Failed to return the backup of the CO groups file: " + exception.Message);
				}
			}
			else
			{
				Console.WriteLine("No backup of the CO groups file found.");
			}

			// 3. Return filters.
			if(File.Exists(FiltersFileBackup))
			{
				try
				{
					File.Copy(FiltersFileBackup, FiltersFile, true);
				}
				catch(Exception exception)
				{
					Console.WriteLine("Failed to return the backup of the filters file: " + exception.Message);
				}
			}
			else
			{
				Console.WriteLine("No backup of the filters file found.");
			}
		}

		/// <summary>
		/// firstTime and consoleLock are shared by every progress callback of one download.
		/// </summary>
		private static void webClient_DownloadProgressChanged(ref bool firstTime, Lock consoleLock, object sender, DownloadProgressChangedEventArgs e)
		{
			// A callback that arrives while another one holds the lock returns without printing,
			// so that report is dropped rather than waited for.
			if(!Monitor.TryEnter(consoleLock)) return;

			if(firstTime)
			{
				firstTime = false;
			}
			else
			{
				// Every report after the first moves the cursor up one line, so each new report
				// overwrites the previous one in place.
				Console.SetCursorPosition(0, Console.CursorTop - 1);
			}

			Console.WriteLine("Downloaded " + e.BytesReceived + " of " + e.TotalBytesToReceive + ". " +
			                  e.ProgressPercentage + "% completed.");

			Monitor.Exit(consoleLock);
		}

		private static void webClient_DownloadFileCompleted(ref bool finished, ref Exception error, object sender, AsyncCompletedEventArgs e)
		{
			// Error stays null on success; it must be set before finished, since the polling loop
			// reads error as soon as finished is true.
			error = e.Error;
			finished = true;
		}

		// Internal classes

		// Lock for the progress bar.
		private class Lock
		{ }
	}
}
