/*
 * Starts the built tracker as its own process with -m and three prepared files, then reads its log
 * to confirm that both group files were read, two schedules were found and the process is still
 * running.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace KlothoTracker.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartReadsTheThreeFilesAndRuns() => Ui.Run(() =>
        {
            Process tracker = Ui.StartProgram("Klotho Tracker.exe", "-m",
                "cogroups.txt", "TA:::6:::22:::0:::0\nXQ:::6:::22:::0:::0\n",
                "filters.txt", "Trade:::TA\n",
                "schedules.txt", "Ann:::TA:::2030:::1:::2:::3:::4:::5\nBob:::XQ:::2020:::1:::2:::3:::4:::5\n");
            try
            {
                string log = Path.Combine(tracker.StartInfo.WorkingDirectory, "klothotracker.log");
                // The log may not be complete yet, so the test waits up to 30 for "Running." and
                // the schedule count to appear before checking the other lines.
                Ui.Pump(() => Ui.ReadShared(log).Contains("Running.") && Ui.ReadShared(log).Contains("Found 2 schedules"), 30);
                Assert.Contains("Successfully read the CO groups file.", Ui.ReadShared(log));
                Assert.Contains("Successfully read the CO groups filters file.", Ui.ReadShared(log));
                Assert.False(tracker.HasExited);
            }
            finally
            {
                // Killing the process in finally makes sure it does not outlive the test, even
                // when an assertion fails.
                tracker.Kill();
            }
        });
    }
}
