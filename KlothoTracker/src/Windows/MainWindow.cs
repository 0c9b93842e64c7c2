/*
 * Shows the tracker's main window: a menu bar, a filter drop-down and a scrolling list of schedule
 * rows, one SchedulePanel for each schedule that passes the selected CO group filter. The
 * constructor builds the header and subscribes to the tracker's countdown tick, the schedule
 * manager's change event and the group manager's filter change event, and these drive
 * refreshPanels and refreshFilterOptions. Refreshes are blocked until the form is first shown, and
 * the first countdown tick after that hides the loading label and fills the list. Rows are reused
 * across refreshes: spare rows are hidden and disabled rather than removed. Closing the window
 * only hides it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using KlothoTracker.Controller;
using KlothoTracker.Model;

namespace KlothoTracker.Windows
{
    public class MainWindow : Form
    {
        /// <summary>
        /// Supplies the schedule and CO group managers and the countdown tick event, and shows tray
        /// messages.
        /// </summary>
        private KlothoTrackerMain klothoTracker;
        private SchedulesManager scheduleManager;
        /// <summary>
        /// Row views reused across refreshes; after refreshPanels, row i shows the i-th schedule
        /// that passes the filter, and rows past the filtered count are hidden and disabled.
        /// </summary>
        private IList<SchedulePanel> panels;
        private Panel mainPanel;
        /// <summary>
        /// Its items are filter names from the CO groups manager; the selected name picks the
        /// filter in refreshPanels and is saved as the LastFilter setting.
        /// </summary>
        private ComboBox filtersComboBox;

        /// <summary>
        /// While true, refreshPanels returns at once; it starts true and is cleared by the Shown
        /// handler.
        /// </summary>
        private bool blockRefreshes;
        /// <summary>
        /// Set true here; the one-shot handler below fires on the first tick where this is true and
        /// blockRefreshes has been cleared.
        /// </summary>
        private bool previousBlockingRefreshes;

        #region forms winforms
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem quitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addNewToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.Label helpLabel;
        private ToolStripMenuItem manageCOGroupsItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem manageFiltersItem;
        private Label loadingPanel;
        private ToolStripMenuItem updatesMenuItem;
        #endregion
        /// <summary>
        /// Expects klothoTracker to already hold its SchedulesManager and COGroupsManager, since
        /// both are read here. The form stays disabled while its controls are built.
        /// </summary>
        public MainWindow(KlothoTrackerMain klothoTracker)
        {
            this.klothoTracker = klothoTracker;
            Enabled = false;
            blockRefreshes = true;
            previousBlockingRefreshes = true;
            // Any refresh before the form is shown is skipped; the first tick after Shown does the
            // initial fill.
            Shown += delegate (object sender, EventArgs args) { blockRefreshes = false; };
            this.scheduleManager = this.klothoTracker.SchedulesManager;
            panels = new List<SchedulePanel>();
            if (KlothoTrackerMain.KlothoIcon != null)
            {
                Icon = KlothoTrackerMain.KlothoIcon;
            }

            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.InitializeComponent();

            this.SuspendLayout();
            mainPanel = new Panel();
            mainPanel.Location = new Point(0, 0);
            mainPanel.Size = new Size(Size.Width, Size.Height);
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.AutoScroll = true;

            // The header labels sit above the row columns laid out by SchedulePanel, and rows
            // begin at y = 70, below them.
            Label characterLabel = new Label();
            characterLabel.Location = new Point(56, 39);
            characterLabel.Size = new Size(53, 13);
            characterLabel.Text = "Character";

            Label groupLabel = new Label();
            groupLabel.Location = new Point(166, 39);
            groupLabel.Size = new Size(37, 13);
            groupLabel.Text = "Group";

            filtersComboBox = new ComboBox();
            // Placed just right of the Group header and 2 pixels higher: x = 166 + 37 = 203, y =
            // 37.
            filtersComboBox.Location = new Point(groupLabel.Location.X + groupLabel.Width, groupLabel.Location.Y - 2);
            filtersComboBox.Size = new Size(70, 20);
            filtersComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            filtersComboBox.SelectedValueChanged += new System.EventHandler(this.filtersComboBox_SelectedValueChanged);

            Label scheduledAtLabel = new Label();
            scheduledAtLabel.AutoSize = true;
            scheduledAtLabel.Location = new Point(320, 39);
            scheduledAtLabel.Size = new Size(70, 13);
            scheduledAtLabel.Text = "Scheduled at";

            Label countdownLabel = new Label();
            countdownLabel.AutoSize = true;
            countdownLabel.Location = new Point(472, 39);
            countdownLabel.Size = new Size(83, 13);
            countdownLabel.Text = "Time Remaining";

            mainPanel.Controls.Add(characterLabel);
            mainPanel.Controls.Add(groupLabel);
            mainPanel.Controls.Add(filtersComboBox);
            mainPanel.Controls.Add(scheduledAtLabel);
            mainPanel.Controls.Add(countdownLabel);
            Controls.Add(mainPanel);
            this.ResumeLayout();
            this.PerformLayout();
            this.Enabled = true;

            // Runs on every tick: advances the manager's countdowns, then refreshes each row's
            // countdown text; hidden rows skip this because UpdateCountdown ignores disabled
            // panels.
            this.klothoTracker.OnCountdownUpdate += delegate () {
                scheduleManager.UpdateCountdown(true);
                foreach (SchedulePanel panel in panels)
                {
                    panel.UpdateCountdown();
                }
            };

            // Declared first and assigned in the same statement so the delegate can unsubscribe
            // itself. It is added after the handler above, so on the tick where it fires,
            // countdowns are updated before the list is built.
            Action refreshAfterLoading = null;
            this.klothoTracker.OnCountdownUpdate += refreshAfterLoading = delegate () {
                if(previousBlockingRefreshes && !blockRefreshes)
                {
                    loadingPanel.Visible = false;
                    refreshPanels();
                    this.klothoTracker.OnCountdownUpdate -= refreshAfterLoading;
                }

            };

            // Any schedule change rebuilds the list; a change to the set of filters rebuilds the
            // combo box, which in turn refreshes the list when its selection changes.
            scheduleManager.OnScheduleChanged += refreshPanels;

            this.klothoTracker.COGroupsManager.OnFiltersChanged += refreshFilterOptions;
        }

        /// <summary>
        /// Together with DoubleBuffered and OptimizedDoubleBuffer set in the constructor, this
        /// paints the window and its children in one pass, which limits flicker when many rows are
        /// shown or hidden at once.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // Grab base's create params
                CreateParams parms = base.CreateParams;
                parms.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED
                return parms;
            }
        }

        /// <summary>
        /// Cancels the close so the window is only hidden and the program keeps running; the Close
        /// menu item goes through here too, so exiting is left to the tray icon, as the message
        /// says.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            this.Visible = false;
            this.ShowInTaskbar = true;
            e.Cancel = true;

            klothoTracker.ShowTrayMessage("Klotho Tracker is running in the background.", "Right click the tray icon to exit.", 1000, false);

            base.OnClosing(e);
        }

        /// <summary>
        /// InitializeComponent sets ClientSize before mainPanel exists, and that raises a resize,
        /// hence the null check.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (mainPanel != null)
            {
                mainPanel.Size = new Size(Size.Width, Size.Height);
            }
        }

        /// <summary>
        /// Gives focus to the scrolling panel so the wheel scrolls the rows rather than whichever
        /// control held focus.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            mainPanel.Focus();
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Rebuilds the visible rows from the schedules that pass the selected filter. It reuses
        /// SchedulePanel objects and creates new ones only when there are more schedules than rows.
        /// </summary>
        private void refreshPanels()
        {
            if (blockRefreshes)
            {
                return;
            }
            // With no schedules at all, every row is hidden, and the branch below shows helpLabel
            // in place of mainPanel.
            if (scheduleManager.Schedules.Count == 0)
            {
                foreach (SchedulePanel panel in panels)
                {
                    panel.GetPanel.Visible = false;
                    panel.GetPanel.Enabled = false;
                }
            }
            int offsetfromTop = 70;
            this.SuspendLayout();
            // A copy, so the filtering below removes entries without touching the manager's list.
            List<Schedule> schedules = new List<Schedule>(scheduleManager.Schedules);

            // SelectedItem is null when nothing is selected; if no filter is found, a warning is
            // logged and every schedule is shown.
            COGroupsFilter filter = klothoTracker.COGroupsManager.GetFilter((string)filtersComboBox.SelectedItem);
            if (filter != null)
            {
                for (int i = 0; i < schedules.Count; i++)
                {
                    if (!filter.IsGroupAllowed(schedules[i].COGroup.Name))
                    {
                        // The decrement makes the loop check index i again, which now holds the
                        // schedule that followed the removed one.
                        schedules.RemoveAt(i);
                        i--;
                    }
                }
            } else
            {
                Logging.Log("The combo box has an invalid filter selected: " + filtersComboBox.SelectedItem, LogLevel.WARNING);
            }

            // Tests the unfiltered count: when schedules exist but none pass the filter, mainPanel
            // stays visible with its headers and every row is hidden by the loop below.
            if (scheduleManager.Schedules.Count == 0)
            {
                this.mainPanel.Visible = false;
                helpLabel.Visible = true;
            } else
            {
                this.mainPanel.Visible = true;
                helpLabel.Visible = false;
                // For example, 5 filtered schedules and 3 rows create 2 new rows at y = 70 + 30 ×
                // 3 = 160 and y = 190; 2 schedules and 3 rows hide row 2.
                int panelsDifference = schedules.Count - panels.Count;
                if (panelsDifference > 0)
                {
                    for (int i = 0; i < panelsDifference; i++)
                    {
                        SchedulePanel panel = new SchedulePanel(klothoTracker, this);
                        panel.Initialize();
                        // panels.Count is read before the Add, so each new row lands one 30-pixel
                        // step below the last.
                        panel.SetPosition(new Point(0, ((30 * panels.Count) + offsetfromTop)));
                        panels.Add(panel);
                        mainPanel.Controls.Add(panel.GetPanel);
                    }
                }
                else
                {
                    for (int i = schedules.Count; i < panels.Count; i++)
                    {
                        panels[i].GetPanel.Visible = false;
                        panels[i].GetPanel.Enabled = false;
                    }
                }

                // Every shown row gets its schedule and is enabled again, which undoes any hiding
                // from an earlier refresh.
                for (int i = 0; i < schedules.Count; i++)
                {
                    panels[i].SetSchedule(schedules[i]);
                    panels[i].GetPanel.Visible = true;
                    panels[i].GetPanel.Enabled = true;
                }
            }
            this.ResumeLayout();
            this.PerformLayout();
        }

        /// <summary>
        /// Refills the combo box with the current filter names while keeping the selection: on the
        /// first fill it tries the saved LastFilter setting, and later it keeps the current
        /// selection. Setting SelectedIndex after the clear raises SelectedValueChanged, which
        /// saves the choice and refreshes the rows.
        /// </summary>
        private void refreshFilterOptions()
        {
            string previousFilter = null;
            if(filtersComboBox.Items.Count == 0)
            {
                previousFilter = KlothoTracker.Properties.Settings.Default.LastFilter;
            } else
            {
                previousFilter = (string)filtersComboBox.SelectedItem;
            }
            filtersComboBox.Items.Clear();
            foreach (string filterName in klothoTracker.COGroupsManager.GetPossibleFilters)
            {
                filtersComboBox.Items.Add(filterName);
            }

            int indexInCombo = previousFilter == null ? -1 : filtersComboBox.Items.IndexOf(previousFilter);
            // Falls back to the All filter when the previous name is gone or none was saved; the
            // combo box must contain it, otherwise an exception is thrown.
            if (indexInCombo == -1)
            {
                int allIndex = filtersComboBox.Items.IndexOf(COGroupsManager.AllFilterName);
                if (allIndex == -1)
                {
                    string error = "The All filter did not exist in the combo box.";
                    Logging.Log(error, LogLevel.FATAL);
                    throw new System.Exception(error);
                }
                filtersComboBox.SelectedIndex = allIndex;
                refreshPanels();
            } else
            {
                filtersComboBox.SelectedIndex = indexInCombo;
            }
        }

        private void quitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void saveStripMenuItem_Click(object sender, EventArgs e)
        {
            scheduleManager.WriteScheduleFile();
        }

        private void addNewToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // A schedule needs a CO group, so the add window only opens once at least one group
            // exists besides the built-in unknown group.
            if(klothoTracker.COGroupsManager.GetPossibleGroups.Count == 1)
            {
                System.Windows.Forms.MessageBox.Show("No CO groups were defined. Define at least one in Edit->Manage CO Groups");
                return;
            }
            // Each menu window opens modeless with this form as owner, so the main window stays
            // usable while it is open.
            AddScheduleWindow window = new AddScheduleWindow();
            window.Initialize(scheduleManager, klothoTracker.COGroupsManager);
            window.Show(this);
        }

        private void manageCOGroupsItem_Click(object sender, EventArgs e)
        {
            COGroupsManagementWindow window = new COGroupsManagementWindow(klothoTracker.COGroupsManager);
            window.Show(this);
        }

        private void manageFiltersItem_Click(object sender, EventArgs e)
        {
            FiltersManagementWindow window = new FiltersManagementWindow(klothoTracker);
            window.Show(this);
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SettingsWindow window = new SettingsWindow(klothoTracker);
            window.Show(this);
        }

        private void updatesMenuItem_Click(object sender, EventArgs e)
        {
            UpdatesWindow window = new UpdatesWindow(klothoTracker);
            window.Show(this);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutWindow window = new AboutWindow();
            window.Show(this);
        }

        /// <summary>
        /// Saves the choice at once so the next start restores it through refreshFilterOptions.
        /// </summary>
        private void filtersComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            KlothoTracker.Properties.Settings.Default.LastFilter = (string)filtersComboBox.SelectedItem;
            KlothoTracker.Properties.Settings.Default.Save();
            refreshPanels();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu bar and two labels at the same spot: the loading label, added first and
        /// so drawn on top, and the help label that replaces the list when there are no schedules.
        /// The minimum and maximum width are both 825, so only the height can change.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addNewToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.manageCOGroupsItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageFiltersItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.helpLabel = new System.Windows.Forms.Label();
            this.loadingPanel = new System.Windows.Forms.Label();
            this.updatesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveStripMenuItem,
            this.toolStripSeparator1,
            this.quitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // saveStripMenuItem
            // 
            this.saveStripMenuItem.Name = "saveStripMenuItem";
            this.saveStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.saveStripMenuItem.Text = "Force Save";
            this.saveStripMenuItem.ToolTipText = "Saves all schedules to the schedules file. You can try this when the auto-save reports an error.";
            this.saveStripMenuItem.Click += new System.EventHandler(this.saveStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(127, 6);
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.quitToolStripMenuItem.Text = "Close";
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.quitToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addNewToolStripMenuItem1,
            this.manageCOGroupsItem,
            this.manageFiltersItem,
            this.toolStripSeparator2,
            this.settingsToolStripMenuItem});
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 20);
            this.editToolStripMenuItem.Text = "Edit";
            // 
            // addNewToolStripMenuItem1
            // 
            this.addNewToolStripMenuItem1.Name = "addNewToolStripMenuItem1";
            this.addNewToolStripMenuItem1.Size = new System.Drawing.Size(178, 22);
            this.addNewToolStripMenuItem1.Text = "Add Schedule";
            this.addNewToolStripMenuItem1.Click += new System.EventHandler(this.addNewToolStripMenuItem1_Click);
            // 
            // manageCOGroupsItem
            // 
            this.manageCOGroupsItem.Name = "manageCOGroupsItem";
            this.manageCOGroupsItem.Size = new System.Drawing.Size(178, 22);
            this.manageCOGroupsItem.Text = "Manage CO Groups";
            this.manageCOGroupsItem.Click += new System.EventHandler(this.manageCOGroupsItem_Click);
            // 
            // manageFiltersItem
            // 
            this.manageFiltersItem.Name = "manageFiltersItem";
            this.manageFiltersItem.Size = new System.Drawing.Size(178, 22);
            this.manageFiltersItem.Text = "Manage Filters";
            this.manageFiltersItem.Click += new System.EventHandler(this.manageFiltersItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(175, 6);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(178, 22);
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.updatesMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.AutoSize = false;
            this.menuStrip1.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(793, 24);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // helpLabel
            // 
            this.helpLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.helpLabel.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.helpLabel.Location = new System.Drawing.Point(0, 24);
            this.helpLabel.Name = "helpLabel";
            this.helpLabel.Size = new System.Drawing.Size(763, 297);
            this.helpLabel.TabIndex = 7;
            this.helpLabel.Text = "Edit -> Add Schedule";
            this.helpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // loadingPanel
            // 
            this.loadingPanel.Font = new System.Drawing.Font("Microsoft Sans Serif", 30F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.loadingPanel.ForeColor = System.Drawing.SystemColors.AppWorkspace;
            this.loadingPanel.Location = new System.Drawing.Point(0, 24);
            this.loadingPanel.Name = "loadingPanel";
            this.loadingPanel.Size = new System.Drawing.Size(763, 297);
            this.loadingPanel.TabIndex = 8;
            this.loadingPanel.Text = "Loading...";
            this.loadingPanel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // updatesMenuItem
            // 
            this.updatesMenuItem.Name = "updatesMenuItem";
            this.updatesMenuItem.Size = new System.Drawing.Size(171, 22);
            this.updatesMenuItem.Text = "Check for Updates";
            this.updatesMenuItem.Click += new System.EventHandler(this.updatesMenuItem_Click);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(809, 321);
            this.Controls.Add(this.loadingPanel);
            this.Controls.Add(this.helpLabel);
            this.Controls.Add(this.menuStrip1);
            this.MaximumSize = new System.Drawing.Size(825, 6000);
            this.MinimumSize = new System.Drawing.Size(825, 38);
            this.Name = "MainWindow";
            this.Text = "Klotho Tracker";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
