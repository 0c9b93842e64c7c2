/*
 * Drives the CO groups and filters management windows, and the COGroupsManager behind them, and
 * checks every change in the list boxes and in cogroups.txt, filters.txt and schedules.txt. A
 * rename is expected to carry the new name into the filters and schedules that use the group.
 * Duplicate names are expected to be refused with a message in KlothoTrackerError, leaving the
 * file unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using KlothoTracker.Controller;
using KlothoTracker.Utility;
using KlothoTracker.Windows;
using Xunit;

namespace KlothoTracker.Tests
{
    public class ManagementWindowsTests
    {
        [Fact]
        public void ManageCOGroupsAddsChangesAndDeletesGroupsInTheFile() => Ui.Run(() =>
        {
            // The filter Sales starts out naming TA before any TA group exists, so the later
            // rename shows that the filter's entry follows the group.
            using (Tracker tracker = new Tracker("", "Sales:::TA\n", ""))
            {
                COGroupsManagementWindow window = tracker.Open<COGroupsManagementWindow>("manageCOGroupsItem");
                ListBox groups = Ui.Control<ListBox>(window, "groupsListBox");
                Ui.Control<TextBox>(window, "nameBox").Text = "TA";
                Ui.Control<NumericUpDown>(window, "daysBox").Value = 6;
                Ui.Control<NumericUpDown>(window, "hoursBox").Value = 22;
                Ui.Click(window, "addButton");
                // Only the name changes before the second add, so XQ keeps the same day and hour
                // values as TA.
                Ui.Control<TextBox>(window, "nameBox").Text = "XQ";
                Ui.Click(window, "addButton");
                Assert.Equal(new[] { "TA", "XQ" }, groups.Items.Cast<string>());

                // The schedule is added through the manager directly so that the rename has a
                // schedule line to rewrite.
                tracker.Main.SchedulesManager.AddSchedule("Ann", "TA", new DateTime(2030, 1, 2));
                // Selecting a group loads its values back into the boxes, which is why the hours
                // box reads 22.
                groups.SelectedItem = "TA";
                Assert.Equal(22, Ui.Control<NumericUpDown>(window, "hoursBox").Value);
                Ui.Control<TextBox>(window, "nameBox").Text = "Trade";
                Ui.Control<NumericUpDown>(window, "minutesBox").Value = 30;
                // The change renames TA to Trade and adds 30 minutes, giving a time of 6 days 22
                // hours 30 minutes.
                Ui.Click(window, "changeButton");
                // The filters and the schedules follow the group to its new name.
                Assert.Equal("Sales:::Trade\n", File.ReadAllText("filters.txt").Replace("\r", ""));
                Assert.Equal("Ann:::Trade:::2030:::1:::2:::0:::0:::0\n", File.ReadAllText("schedules.txt").Replace("\r", ""));
                // The "All" filter allows every known group plus "???".
                Assert.Equal(new[] { "???", "Trade", "XQ" }, tracker.Main.COGroupsManager.GetFilter("All").AllowedGroups.OrderBy(name => name));
                groups.SelectedItem = "XQ";
                Ui.Click(window, "deleteButton");
                Assert.Equal(new[] { "Trade" }, groups.Items.Cast<string>());
                Assert.Equal("Trade:::6:::22:::30:::0\n", File.ReadAllText("cogroups.txt").Replace("\r", ""));

                // A separate manager reads the file back, which shows the 30 minutes were saved as
                // a TimeSpan and not only shown.
                COGroupsManager reader = new COGroupsManager(tracker.Main);
                Assert.True(reader.ReadCOGroupsFile());
                Assert.Equal(new TimeSpan(6, 22, 30, 0), reader.GetCOGroup("Trade").RescheduleTime);

                // Once the window is closed, adding GC no longer changes its list.
                Ui.Click(window, "closeButton");
                tracker.Main.COGroupsManager.AddCOGroup("GC", TimeSpan.Zero);
                Assert.Equal(new[] { "Trade" }, groups.Items.Cast<string>());
            }
        });

        [Fact]
        public void ManageFiltersAddsChangesAndDeletesFiltersInTheFileAndTheCombo() => Ui.Run(() =>
        {
            // Both groups exist, and the filter Old starts out allowing only XQ.
            using (Tracker tracker = new Tracker("TA:::6:::22:::0:::0\nXQ:::6:::22:::0:::0\n", "Old:::XQ\n", ""))
            {
                FiltersManagementWindow window = tracker.Open<FiltersManagementWindow>("manageFiltersItem");
                ListBox filters = Ui.Control<ListBox>(window, "filtersListBox");
                CheckedListBox groups = Ui.Control<CheckedListBox>(window, "groupsCheckedListBox");
                Assert.Equal(new[] { "Old" }, filters.Items.Cast<string>());
                Assert.Equal(new[] { "TA", "XQ" }, groups.Items.Cast<string>());

                Ui.Control<TextBox>(window, "nameBox").Text = "Trade";
                groups.SetItemChecked(0, true);
                Ui.Click(window, "addButton");
                // Selecting a filter checks the groups it allows.
                filters.SelectedItem = "Trade";
                Assert.Equal(new[] { "TA" }, groups.CheckedItems.Cast<string>());
                Ui.Control<TextBox>(window, "nameBox").Text = "Trading";
                groups.SetItemChecked(1, true);
                // The change renames Trade to Trading and adds XQ, so the saved line lists both
                // groups.
                Ui.Click(window, "changeButton");
                filters.SelectedItem = "Old";
                Ui.Click(window, "deleteButton");

                Assert.Equal(new[] { "Trading" }, filters.Items.Cast<string>());
                Assert.Equal("Trading:::TA:::XQ\n", File.ReadAllText("filters.txt").Replace("\r", ""));
                ComboBox combo = (ComboBox)Ui.Private(tracker.Window, "filtersComboBox");
                // The main window's combo keeps "All" first and follows the adds, renames and
                // deletes made here.
                Assert.Equal(new[] { "All", "Trading" }, combo.Items.Cast<string>());
            }
        });

        [Fact]
        public void DuplicateNamesAreRefusedWithTheirMessage() => Ui.Run(() =>
        {
            // Starting from an empty folder, the manager writes cogroups.txt only from these
            // calls.
            Ui.NewFolder();
            COGroupsManager manager = new KlothoTrackerMain().COGroupsManager;
            manager.AddCOGroup("TA", TimeSpan.Zero);
            manager.AddCOGroup("XQ", TimeSpan.Zero);
            manager.AddFilter("Trade", new[] { "TA" }.ToList());
            manager.AddFilter("Quests", new[] { "XQ" }.ToList());

            // Adding a taken name and renaming onto a taken name are both refused. cogroups.txt
            // still holds only the two original groups.
            Assert.False(manager.AddCOGroup("TA", TimeSpan.Zero));
            Assert.Equal("Group with the name \"TA\" already exists.", KlothoTrackerError.GetMessage());
            Assert.False(manager.ChangeCOGroup("XQ", "TA", TimeSpan.Zero));
            Assert.Equal("Group with the name \"TA\" already exists.", KlothoTrackerError.GetMessage());
            Assert.False(manager.AddFilter("Trade", new[] { "XQ" }.ToList()));
            Assert.Equal("A CO groups filter with the name \"Trade\" already exists.", KlothoTrackerError.GetMessage());
            Assert.False(manager.ChangeFilter("Quests", "Trade", new[] { "XQ" }.ToList()));
            Assert.Equal("A CO groups filter with the name \"Trade\" already exists.", KlothoTrackerError.GetMessage());
            Assert.Equal("TA:::0:::0:::0:::0\nXQ:::0:::0:::0:::0\n", File.ReadAllText("cogroups.txt").Replace("\r", ""));
        });
    }
}
