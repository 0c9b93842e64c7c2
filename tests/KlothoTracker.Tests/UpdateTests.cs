/*
 * Tests the update check and the updater against a local HTTP server. SupportSite runs a Python
 * script on a free loopback port that serves its Folder, and routes this process's web requests
 * and any programs it starts through that server as a proxy. IClassFixture shares one SupportSite
 * across all UpdateTests, and each test writes the version file it needs with Serve. As the
 * expected texts show, the version file holds a major and a minor number, a package address and a
 * flag that asks for a manual download when it is 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using KlothoTracker.Windows;
using Xunit;

namespace KlothoTracker.Tests
{
    /// <summary>
    /// The support website's stand-in (stubs/support-site), serving a folder of the test's, which
    /// the tracker reaches through its proxy setting and the programs it starts through http_proxy.
    /// </summary>
    public class SupportSite : IDisposable
    {
        /// <summary>
        /// Each instance gets its own temporary folder, so served files never mix with those of
        /// another run.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "klotho-tests", Guid.NewGuid().ToString("N"));
        public readonly string Proxy;
        private Process server;

        public SupportSite()
        {
            // Binding to port 0 lets the system choose a free port. The listener is stopped right
            // away so the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(Folder);
            string script = Path.Combine(Ui.BuildOutput, "../stubs/support-site/server.py");
            server = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + port + " \"" + Folder + "\"") { UseShellExecute = false });
            Proxy = "http://127.0.0.1:" + port;
            // DefaultWebProxy covers WebRequest calls in this process, and http_proxy is inherited
            // by the programs started after this point.
            WebRequest.DefaultWebProxy = new WebProxy(Proxy);
            Environment.SetEnvironmentVariable("http_proxy", Proxy);
            // Construction waits until a connection to the port succeeds, so no test runs before
            // the server is listening.
            Ui.Run(() => Ui.Pump(() =>
            {
                try { new TcpClient("127.0.0.1", port).Close(); return true; }
                catch (SocketException) { return false; }
            }));
        }

        public void Serve(string path, string content)
        {
            // Creating the parent folders first lets nested paths such as software/versions be
            // served.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Folder, path)));
            File.WriteAllText(Path.Combine(Folder, path), content);
        }

        /// <summary>
        /// Dispose stops the server and clears both proxy settings, so later test classes are not
        /// sent to a dead port.
        /// </summary>
        public void Dispose()
        {
            server.Kill();
            WebRequest.DefaultWebProxy = null;
            Environment.SetEnvironmentVariable("http_proxy", null);
        }
    }

    public class UpdateTests : IClassFixture<SupportSite>
    {
        const string COGroups = "TA:::6:::22:::0:::0\n", Filters = "Trade:::TA\n", Schedules = "Ann:::TA:::2030:::1:::2:::3:::4:::5\n";
        private SupportSite site;

        public UpdateTests(SupportSite site)
        {
            this.site = site;
        }

        [Fact]
        public void CheckForUpdatesSaysWhatTheSupportSiteOffers() => Ui.Run(() =>
        {
            using (Tracker tracker = new Tracker("", "", ""))
            {
                // Serves the given version file, opens the updates window and waits until the text
                // leaves "Checking for updates...". It then checks whether Update is enabled,
                // closes the window and returns the text with "\n" line ends.
                Func<string, bool, string> check = (versionFile, updateEnabled) =>
                {
                    site.Serve("software/versions/klotho_tracker.txt", versionFile);
                    UpdatesWindow window = tracker.Open<UpdatesWindow>("updatesMenuItem");
                    TextBox text = Ui.Control<TextBox>(window, "textBox");
                    Ui.Pump(() => text.Text != "Checking for updates...");
                    Assert.Equal(updateEnabled, Ui.Control<Button>(window, "updateButton").Enabled);
                    window.Close();
                    return text.Text.Replace(Environment.NewLine, "\n");
                };

                Assert.StartsWith("A new version of Klotho Tracker is available.\n\nYour version: 2.0\nLatest version: 2.1\n\nPress \"Update\"",
                    check("2\n1\nhttp://supportsite.example/new.zip\n0\n", true));
                // With the flag set to 1, the newer version 3.0 is reported but Update stays
                // disabled.
                Assert.EndsWith("Latest version: 3.0\n\nThis version requires a manual download. Please visit http://tracker-site.example.",
                    check("3\n0\nhttp://supportsite.example/new.zip\n1\n", false));
                Assert.StartsWith("Your version of Klotho Tracker is up to date.", check("2\n0\nhttp://supportsite.example/new.zip\n0\n", false));
                // A version file with a single line counts as a failed check.
                Assert.Equal("Failed to check for updates.", check("2.1\n", false));
                // Sending requests to another proxy makes the check fail. The site's proxy is set
                // back afterwards so later tests can reach it.
                WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
                Assert.Equal("Failed to check for updates.", check("2\n1\nhttp://supportsite.example/new.zip\n0\n", false));
                WebRequest.DefaultWebProxy = new WebProxy(site.Proxy);
            }
        });

        [Fact]
        public void StartupUpdateCheckShowsANoticeForANewerVersion() => Ui.Run(() =>
        {
            site.Serve("software/versions/klotho_tracker.txt", "2\n1\nhttp://supportsite.example/new.zip\n0\n");
            using (Tracker tracker = new Tracker("", "", ""))
            {
                // Invoke calls the private start-up checker by name. The test passes once exactly
                // one notice has been shown.
                tracker.Invoke("startUpdateCheckerThread");
                Ui.Pump(() => tracker.Notices == 1);
            }
        });

        [Fact]
        public void UpdateClosesTheTrackerAndTheUpdaterInstallsAndStartsTheNewVersion() => Ui.Run(() =>
        {
            // The new version: a folder holding a new file and a schedules.txt of its own.
            string package = Path.Combine(site.Folder, "build", "KlothoTracker 2.1");
            // The zip includes the base folder "KlothoTracker 2.1" and carries its own empty
            // schedules.txt. After the update, the test checks that this file did not replace the
            // user's schedules.
            Directory.CreateDirectory(package);
            File.WriteAllText(Path.Combine(package, "NEW.txt"), "2.1");
            File.WriteAllText(Path.Combine(package, "schedules.txt"), "");
            ZipFile.CreateFromDirectory(package, Path.Combine(site.Folder, "new.zip"), CompressionLevel.Fastest, true);
            site.Serve("software/versions/klotho_tracker.txt", "2\n1\nhttp://supportsite.example/new.zip\n0\n");

            using (Tracker tracker = new Tracker(COGroups, Filters, Schedules))
            {
                // The current folder is where this tracker's files live. CopyBuildOutput places
                // the programs there so the updater can install into it.
                string folder = Directory.GetCurrentDirectory();
                Ui.CopyBuildOutput();
                // The settings folder of the programs the tracker starts, which marks them.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(folder, "settings"));
                try
                {
                    UpdatesWindow window = tracker.Open<UpdatesWindow>("updatesMenuItem");
                    Ui.Pump(() => Ui.Control<Button>(window, "updateButton").Enabled);
                    // Started with -m, the tracker runs its message loop without the window: Update
                    // ends it too.
                    bool loopLeftRunning = false;
                    // If Update fails to end the message loop, the guard timer ends it after 20
                    // seconds and sets loopLeftRunning, which fails the assertion instead of
                    // hanging the test.
                    System.Windows.Forms.Timer guard = new System.Windows.Forms.Timer { Interval = 20000 };
                    guard.Tick += (sender, args) => { loopLeftRunning = true; Application.ExitThread(); };
                    guard.Start();
                    // BeginInvoke delays the click until Application.Run is pumping messages, so
                    // Update ends this loop rather than one that has not started yet.
                    window.BeginInvoke((Action)(() => Ui.Click(window, "updateButton")));
                    Application.Run();
                    guard.Dispose();
                    Assert.False(loopLeftRunning);
                    Assert.True(tracker.Window.IsDisposed);

                    // The restarted tracker writes "Running." to the log once it is up, and the
                    // test allows up to 60 for the download, install and restart. Only then are
                    // NEW.txt, the removed temp folder and the untouched user files checked.
                    Ui.Pump(() => Ui.ReadShared("klothotracker.log").Contains("Running."), 60);
                    Assert.Equal("2.1", File.ReadAllText("NEW.txt"));
                    Assert.False(Directory.Exists("temp"));
                    Assert.Equal(Schedules, File.ReadAllText("schedules.txt"));
                    Assert.Equal(COGroups, File.ReadAllText("cogroups.txt"));
                    Assert.Equal(Filters, File.ReadAllText("filters.txt"));
                }
                finally
                {
                    // The environment variable is cleared and the started programs are killed in
                    // finally, so a failed update does not leave processes or settings behind.
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                    Ui.KillProgramsOf(folder);
                }
            }
        });

        [Fact]
        public void UpdaterStopsWithoutAnArgumentOrWhenTheDownloadFails() => Ui.Run(() =>
        {
            // Started with no address, the updater prints a message and stops, and ReadToEnd waits
            // until its output closes.
            Process updater = Ui.StartProgram("KlothoTrackerUpdater.exe", "");
            Assert.StartsWith("Invalid number of arguments.", updater.StandardOutput.ReadToEnd());

            // A download that fails stops before the install step: "Update finished." is never
            // printed and schedules.txt keeps its contents.
            updater = Ui.StartProgram("KlothoTrackerUpdater.exe", "http://supportsite.example/missing.zip", "schedules.txt", Schedules);
            string output = updater.StandardOutput.ReadToEnd();
            Assert.Contains("Failed to download the new version.", output);
            Assert.DoesNotContain("Update finished.", output);
            Assert.Equal(Schedules, File.ReadAllText("schedules.txt"));
        });
    }
}
