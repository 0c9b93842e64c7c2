/*
 * Drives the tracker's main window through its menu items, row buttons and filter combo, then
 * checks what the rows show and what is written to schedules.txt. Each test runs inside Ui.Run and
 * builds a Tracker from the texts of the CO groups, filters and schedules files, and disposes it
 * at the end. The constants are file lines split by ":::", and a schedule line holds a character,
 * a group and then a year, month, day, hour, minute and second. The static helpers read the rows'
 * characters in display order, find a row control by its text, and read a file back with carriage
 * returns removed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KlothoTracker.Controller;
using KlothoTracker.IO;
using KlothoTracker.Model;
using KlothoTracker.Utility;
using KlothoTracker.Windows;
using Xunit;

namespace KlothoTracker.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// A group line holds a name and then days, hours, minutes and seconds, so TA reschedules 6
        /// days 22 hours ahead and XQ 1 day ahead. Filters defines a single filter, Trade, that
        /// allows only TA.
        /// </summary>
        const string COGroups = "TA:::6:::22:::0:::0\nXQ:::1:::0:::0:::0\n", Filters = "Trade:::TA\n";
        /// <summary>
        /// Ann falls due in 2030 and Bob in 2031, so sorting by time puts Ann first, and neither is
        /// due while the tests run.
        /// </summary>
        const string Ann = "Ann:::TA:::2030:::1:::2:::3:::4:::5\n", Bob = "Bob:::XQ:::2031:::6:::7:::8:::9:::10\n";

        static string[] Characters(Tracker tracker)
        {
            // The result follows the order of Rows, so tests use it to check both sorting and
            // which rows a filter shows.
            return tracker.Rows.Select(row => row.Schedule.Character).ToArray();
        }

        static Control Part(SchedulePanel row, string text)
        {
            // First throws when no control has the text, so a missing button fails the test at
            // this call rather than later.
            return row.GetPanel.Controls.Cast<Control>().First(control => control.Text == text);
        }

        static string File(string name)
        {
            // Removing "\r" lets saved files compare equal to the "\n"-only constants whatever
            // line ending was written.
            return System.IO.File.ReadAllText(name).Replace("\r", "");
        }

        [Fact]
        public void AddScheduleAddsARowAndASortedLine() => Ui.Run(() =>
        {
            using (Tracker tracker = new Tracker("", "", Ann))
            {
                // With an empty groups text, no group is known, so the add command answers with a
                // message box and opens no window.
                Ui.AnswerMessageBox("OK", () => ((ToolStripMenuItem)Ui.Private(tracker.Window, "addNewToolStripMenuItem1")).PerformClick());
                Assert.Empty(tracker.Window.OwnedForms);

                // Once XQ is added it is the only choice offered, because Ann's group TA was never
                // loaded.
                tracker.Main.COGroupsManager.AddCOGroup("XQ", TimeSpan.Zero);
                AddScheduleWindow window = tracker.Open<AddScheduleWindow>("addNewToolStripMenuItem1");
                Assert.Equal(new[] { "XQ" }, Ui.Control<ComboBox>(window, "typeComboBox").Items.Cast<string>());
                Ui.Control<TextBox>(window, "characterBox").Text = "Cid";
                Ui.Control<DateTimePicker>(window, "datePicker").Value = new DateTime(2029, 5, 6, 7, 8, 9);
                Ui.Click(window, "confirmButton");

                Assert.True(window.IsDisposed);
                Assert.Equal(new[] { "Cid", "Ann" }, Characters(tracker));
                // Cid's 2029 time sorts ahead of Ann's 2030. Ann's TA is unknown here, so her line
                // is saved with "???".
                Assert.Equal("Cid:::XQ:::2029:::5:::6:::7:::8:::9\n" + Ann.Replace("TA", "???"), File("schedules.txt"));
            }
        });

        [Fact]
        public void CountdownMarksADueScheduleOnceAndTurnsItsRowGreen() => Ui.Run(() =>
        {
            // Cid is already due when the file loads, yet the test expects zero notices before any
            // tick, with start-up notifications switched off.
            Properties.Settings.Default.StartUpNotifications = false;
            DateTime soon = DateTime.Now.AddSeconds(5);
            string due = "Cid:::XQ:::2020:::1:::1:::0:::0:::0\n";
            // Dan's time is written in the file's own field order, unpadded with a 24-hour clock,
            // five seconds ahead, so he falls due during the test.
            string dueSoon = "Dan:::XQ:::" + soon.ToString("yyyy:::M:::d:::H:::m:::s") + "\n";
            using (Tracker tracker = new Tracker(COGroups, "", due + dueSoon + Ann))
            {
                SchedulePanel[] rows = tracker.Rows.ToArray();
                Assert.True(rows[0].Schedule.TimePassed);
                Assert.Equal(Color.SpringGreen, rows[0].GetPanel.BackColor);
                Assert.False(rows[1].Schedule.TimePassed);
                Assert.Equal(0, tracker.Notices);

                // The test waits until a second past Dan's time, then ticks twice. Notices stays
                // at 1, so a schedule that comes due is reported only once.
                Ui.Pump(() => DateTime.Now > soon.AddSeconds(1));
                tracker.Tick();
                tracker.Tick();
                Assert.Equal(1, tracker.Notices);
                Assert.True(rows[1].Schedule.TimePassed);
                Assert.Equal(Color.SpringGreen, rows[1].GetPanel.BackColor);
                // Once the time has passed, the row's fourth control shows a negative value.
                Assert.StartsWith("-", rows[1].GetPanel.Controls[3].Text);
                Assert.False(rows[2].Schedule.TimePassed);
                Assert.NotEqual(Color.SpringGreen, rows[2].GetPanel.BackColor);
            }
        });

        [Fact]
        public void RescheduleCountsTheGroupsTimeFromNowButLeavesUnknownGroups() => Ui.Run(() =>
        {
            // Zed's group Gone is not among COGroups. Zed's 2020 time sorts first, which leaves
            // Ann in row 1.
            using (Tracker tracker = new Tracker(COGroups, "", "Zed:::Gone:::2020:::1:::2:::3:::4:::5\n" + Ann))
            {
                // Taking the time before the clicks gives a lower bound for Ann's new time. With
                // TA at 6 days 22 hours, her new time must fall between before plus that span and
                // now plus that span.
                DateTime before = DateTime.Now;
                ((Button)Part(tracker.Rows[1], "Reschedule")).PerformClick();
                ((Button)Part(tracker.Rows[0], "Reschedule")).PerformClick();

                Schedule ann = tracker.Main.SchedulesManager.Schedules[1];
                Assert.InRange(ann.ScheduledAt, before.AddDays(6).AddHours(22), DateTime.Now.AddDays(6).AddHours(22));
                // Zed's group is unknown, so Reschedule leaves his time unchanged.
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), tracker.Main.SchedulesManager.Schedules[0].ScheduledAt);
                Assert.Equal("Zed:::???:::2020:::1:::2:::3:::4:::5\nAnn:::TA:::" + ann.ScheduledAt.ToString("yyyy:::M:::d:::H:::m:::s") + "\n", File("schedules.txt"));
            }
        });

        [Fact]
        public void ChangingARowsTimeSavesAndSortsOnConfirmAndNotOnCancel() => Ui.Run(() =>
        {
            using (Tracker tracker = new Tracker(COGroups, "", Ann + Bob))
            {
                SchedulePanel bob = tracker.Rows[1];
                // A row's time label shows ScheduledAt's default text. Clicking it brings up a
                // single DateTimePicker, and Single fails if there are none or more than one.
                Ui.Click(Part(bob, bob.Schedule.ScheduledAt.ToString()));
                ((DateTimePicker)bob.GetPanel.Controls.OfType<DateTimePicker>().Single()).Value = new DateTime(2029, 1, 1, 0, 0, 0);
                ((Button)Part(bob, "Confirm")).PerformClick();
                // After Confirm, Bob's 2029 time moves him ahead of Ann, and the file is saved in
                // that order.
                Assert.Equal(new[] { "Bob", "Ann" }, Characters(tracker));
                Assert.Equal("Bob:::XQ:::2029:::1:::1:::0:::0:::0\n" + Ann, File("schedules.txt"));

                SchedulePanel ann = tracker.Rows[1];
                Ui.Click(Part(ann, ann.Schedule.ScheduledAt.ToString()));
                ((DateTimePicker)ann.GetPanel.Controls.OfType<DateTimePicker>().Single()).Value = new DateTime(2020, 1, 1, 0, 0, 0);
                ((Button)Part(ann, "Cancel")).PerformClick();
                // Cancel leaves Ann's time and the saved file as they were.
                Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), ann.Schedule.ScheduledAt);
                Assert.Equal("Bob:::XQ:::2029:::1:::1:::0:::0:::0\n" + Ann, File("schedules.txt"));
            }
        });

        [Fact]
        public void DeleteRemovesTheRowOnlyWhenConfirmed() => Ui.Run(() =>
        {
            using (Tracker tracker = new Tracker(COGroups, "", Ann + Bob))
            {
                // "X" asks before deleting. Answering No keeps both rows, and answering Yes
                // removes the row and rewrites the file.
                Ui.AnswerMessageBox("No", () => ((Button)Part(tracker.Rows[0], "X")).PerformClick());
                Assert.Equal(new[] { "Ann", "Bob" }, Characters(tracker));
                Ui.AnswerMessageBox("Yes", () => ((Button)Part(tracker.Rows[0], "X")).PerformClick());
                Assert.Equal(new[] { "Bob" }, Characters(tracker));
                Assert.Equal(Bob, File("schedules.txt"));
            }
        });

        [Fact]
        public void ForceSaveWritesTheScheduleFileAgain() => Ui.Run(() =>
        {
            using (Tracker tracker = new Tracker(COGroups, "", Bob + Ann))
            {
                // Deleting the file first shows that the menu item writes it again. The file was
                // read as Bob then Ann but is saved sorted as Ann then Bob.
                System.IO.File.Delete("schedules.txt");
                ((ToolStripMenuItem)Ui.Private(tracker.Window, "saveStripMenuItem")).PerformClick();
                Assert.Equal(Ann + Bob, File("schedules.txt"));
            }
        });

        [Fact]
        public void TheFilterShowsTheRowsOfItsGroupsAndIsRemembered() => Ui.Run(() =>
        {
            using (Tracker tracker = new Tracker(COGroups, Filters, Ann + Bob))
            {
                ComboBox filters = (ComboBox)Ui.Private(tracker.Window, "filtersComboBox");
                Assert.Equal("All", filters.SelectedItem);
                filters.SelectedItem = "Trade";
                Assert.Equal(new[] { "Ann" }, Characters(tracker));
                filters.SelectedItem = "All";
                Assert.Equal(new[] { "Ann", "Bob" }, Characters(tracker));
                filters.SelectedItem = "Trade";
                // Reload re-reads the stored settings, so LastFilter is Trade only if choosing the
                // filter saved the settings and did not just change them in memory.
                Properties.Settings.Default.Reload();
                Assert.Equal("Trade", Properties.Settings.Default.LastFilter);

                // A second Tracker on the same files starts with Trade selected and shows only
                // Ann.
                using (Tracker restarted = new Tracker(COGroups, Filters, Ann + Bob))
                {
                    Assert.Equal("Trade", ((ComboBox)Ui.Private(restarted.Window, "filtersComboBox")).SelectedItem);
                    Assert.Equal(new[] { "Ann" }, Characters(restarted));
                }
            }
        });

        [Fact]
        public void SettingsAreSavedOnConfirmAndApplyAndNotOnCancel() => Ui.Run(() =>
        {
            using (Tracker tracker = new Tracker(COGroups, "", ""))
            {
                Properties.Settings settings = Properties.Settings.Default;
                SettingsWindow window = tracker.Open<SettingsWindow>("settingsToolStripMenuItem");
                Ui.Control<CheckBox>(window, "notificationsCheckbox").Checked = false;
                // Turning notifications off disables the notification sound option.
                Assert.False(Ui.Control<CheckBox>(window, "notificationSoundCheckbox").Enabled);
                Ui.Control<CheckBox>(window, "runAtStartupCheckbox").Checked = true;
                Ui.Click(window, "confirmButton");
                settings.Reload();
                Assert.False(settings.Notifications);
                Assert.True(settings.RunOnStartup);
                // Run at startup creates "Klotho Tracker.lnk" in the working folder, and its text
                // holds the -m argument.
                Assert.Contains("Arguments=-m", File("Klotho Tracker.lnk"));

                window = tracker.Open<SettingsWindow>("settingsToolStripMenuItem");
                Ui.Control<CheckBox>(window, "runAtStartupCheckbox").Checked = false;
                Ui.Click(window, "applyButton");
                // Apply saves without closing, so the same window is used for the next changes.
                Assert.False(System.IO.File.Exists("Klotho Tracker.lnk"));
                Ui.Control<CheckBox>(window, "notificationsCheckbox").Checked = true;
                Ui.Control<CheckBox>(window, "updatesStartupCheckBox").Checked = false;
                // Cancel throws away the notifications and update-check changes made after Apply,
                // while Apply's RunOnStartup = false stays saved.
                Ui.Click(window, "cancelButton");
                settings.Reload();
                Assert.False(settings.Notifications);
                Assert.True(settings.CheckUpdatesOnStartup);
                Assert.False(settings.RunOnStartup);
            }
        });

        [Fact]
        public void AboutOpensAndCloses() => Ui.Run(() =>
        {
            using (Tracker tracker = new Tracker("", "", ""))
            {
                AboutWindow window = tracker.Open<AboutWindow>("aboutToolStripMenuItem");
                Assert.True(window.Visible);
                Ui.Click(window, "closeButton");
                Assert.True(window.IsDisposed);
            }
        });

        [Fact]
        public void LoggingWritesEntriesOnlyWhileTheSettingIsOn() => Ui.Run(() =>
        {
            // A Guid makes each message unique, so lines that other tests wrote to the log cannot
            // match.
            string off = "Logged while off " + Guid.NewGuid(), on = "Logged while on " + Guid.NewGuid();
            Properties.Settings.Default.Logging = false;
            Logging.Log(off);
            Properties.Settings.Default.Logging = true;
            Logging.Log(on, LogLevel.WARNING);
            // An entry can reach the file after Log returns, so the test waits until it appears
            // before asserting.
            Ui.Pump(() => Ui.ReadShared(Ui.LogFile).Contains(on));
            Assert.Contains(": WARNING " + on, Ui.ReadShared(Ui.LogFile));
            Assert.DoesNotContain(off, Ui.ReadShared(Ui.LogFile));

            // At the program's end, the entries still queued are written before the file closes.
            string last = "Logged last " + Guid.NewGuid();
            Logging.Log(last);
            Logging.Dispose();
            Assert.Contains(last, System.IO.File.ReadAllText(Ui.LogFile));
            // Logging is started again because later tests in the run still log.
            Ui.StartLogging();
        });

        [Fact]
        public void AFileWithABadLineFailsWholeAnUnknownGroupReadsAsUnknownAndAMissingFileAsEmpty() => Ui.Run(() =>
        {
            // The group line has four fields instead of five, and Bob's schedule line has seven
            // fields instead of eight.
            Ui.NewFolder("cogroups.txt", "TA:::6:::22:::0\n", "schedules.txt", Ann + "Bob:::XQ:::2031:::6:::7:::8:::9\n");
            KlothoTrackerMain main = new KlothoTrackerMain();
            Assert.False(main.COGroupsManager.ReadCOGroupsFile());
            // The error message names the line that failed and the reason.
            Assert.Equal("Failed to read line \"TA:::6:::22:::0\": Invalid number of arguments for CO group.", KlothoTrackerError.GetMessage());
            // After a fully valid text, a line with "x" for hours still makes the whole read fail.
            // GetPossibleGroups then holds only "???", so the groups from the good lines are not
            // kept.
            System.IO.File.WriteAllText("cogroups.txt", COGroups + "GC:::1:::x:::0:::0\n");
            Assert.False(main.COGroupsManager.ReadCOGroupsFile());
            Assert.Equal(new[] { "???" }, main.COGroupsManager.GetPossibleGroups);

            SchedulesFileIO schedules = new SchedulesFileIO(main.COGroupsManager);
            // One bad line makes ReadFile return null for the whole file, with the reason left in
            // KlothoTrackerError.
            Assert.Null(schedules.ReadFile());
            Assert.EndsWith("Invalid number of arguments for schedule.", KlothoTrackerError.GetMessage());
            System.IO.File.WriteAllText("schedules.txt", Ann + "Bob:::XQ:::2031:::6:::7:::8:::9:::x\n");
            Assert.Null(schedules.ReadFile());
            Assert.EndsWith("Given line was not in a correct format for a schedule.", KlothoTrackerError.GetMessage());
            System.IO.File.WriteAllText("schedules.txt", Ann);
            // Reading the groups failed, so TA is unknown and Ann's group reads as "???".
            Assert.Equal("???", schedules.ReadFile().Single().COGroup.Name);

            System.IO.File.Delete("schedules.txt");
            bool loaded = false;
            // The asynchronous read raises OnScheduleChanged when it finishes. A missing file
            // gives an empty list instead of an error.
            main.SchedulesManager.OnScheduleChanged += () => loaded = true;
            main.SchedulesManager.ReadSchedulesFileAsync();
            Ui.Pump(() => loaded);
            Assert.Empty(main.SchedulesManager.Schedules);
        });
    }
}
