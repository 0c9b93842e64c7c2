/*
 * Edits the reschedule groups through a shared COGroupsManager. The list box is filled only by
 * refreshGroups, which runs once at construction and again on each OnCOGroupsChanged until the
 * form closes; the click handlers never touch the list. Picking a group copies its name and time
 * into the editor fields. Add and Change send those fields back to the manager, and a false result
 * shows KlothoTrackerError's message in a box.
 */
using System;
using System.Windows.Forms;

using KlothoTracker.Controller;
using KlothoTracker.Model;
using KlothoTracker.Utility;

namespace KlothoTracker.Windows
{
    /// <summary>
    /// Lists the CO groups and adds, changes and deletes them through the COGroupsManager, which
    /// saves the CO groups file after each change.
    /// </summary>
    public class COGroupsManagementWindow : Form
    {
        /// <summary>
        /// Shared with the rest of the program and not disposed here; the form holds it only to
        /// read groups, send edits and hook its event.
        /// </summary>
        private COGroupsManager coGroupsManager;

        public COGroupsManagementWindow(COGroupsManager coGroupsManager)
        {
            this.coGroupsManager = coGroupsManager;
            this.InitializeComponent();
            FormBorderStyle = FormBorderStyle.FixedSingle;
            if (KlothoTrackerMain.KlothoIcon != null)
            {
                this.Icon = KlothoTrackerMain.KlothoIcon;
            }

            // Fills the list before subscribing, so the form opens with the current groups even if
            // no change event follows.
            refreshGroups();
            // Detached again in OnFormClosed.
            this.coGroupsManager.OnCOGroupsChanged += refreshGroups;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Without this the manager's event would keep the closed form alive and call
            // refreshGroups on its disposed list box.
            coGroupsManager.OnCOGroupsChanged -= refreshGroups;
            base.OnFormClosed(e);
        }

        private void refreshGroups()
        {
            // Clearing drops the selection, while the name and time boxes keep the last values
            // shown.
            this.groupsListBox.Items.Clear();
            foreach (string coGroup in coGroupsManager.GetPossibleGroups)
            {
                // The unknown group is built in and cannot be changed.
                if (coGroup != COGroupsManager.UnknownCOGroupName)
                {
                    this.groupsListBox.Items.Add(coGroup);
                }
            }
        }

        /// <summary>
        /// The reschedule time in the parts the CO groups file stores.
        /// </summary>
        private TimeSpan rescheduleTime()
        {
            // Each part is capped by its box's Maximum, so days 1, hours 2, minutes 30 and seconds
            // 0 give 1.02:30:00.
            return new TimeSpan((int)daysBox.Value, (int)hoursBox.Value, (int)minutesBox.Value, (int)secondsBox.Value);
        }

        private void showErrorIfFailed(bool success)
        {
            if (!success)
            {
                Logging.LogAndMessageBox(KlothoTrackerError.GetMessage(), LogLevel.ERROR);
            }
        }

        #region UI EVENTS

        private void groupsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null once the selection is gone, for example after the list is
            // cleared.
            if (this.groupsListBox.SelectedItem == null)
            {
                return;
            }

            COGroup coGroup = coGroupsManager.GetCOGroup((string)this.groupsListBox.SelectedItem);
            this.nameBox.Text = coGroup.Name;
            // The TimeSpan is split into its parts, so a time of 26 hours shows as 1 day and 2
            // hours.
            this.daysBox.Value = coGroup.RescheduleTime.Days;
            this.hoursBox.Value = coGroup.RescheduleTime.Hours;
            this.minutesBox.Value = coGroup.RescheduleTime.Minutes;
            this.secondsBox.Value = coGroup.RescheduleTime.Seconds;
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // Adds a new group from the fields whatever is selected, so pressing Add while a group
            // is shown copies it under the typed name.
            showErrorIfFailed(coGroupsManager.AddCOGroup(this.nameBox.Text, rescheduleTime()));
        }

        private void changeButton_Click(object sender, EventArgs e)
        {
            if (this.groupsListBox.SelectedItem != null)
            {
                // The selected name finds the group and the typed name replaces it, so this both
                // renames and retimes it.
                showErrorIfFailed(coGroupsManager.ChangeCOGroup((string)this.groupsListBox.SelectedItem, this.nameBox.Text, rescheduleTime()));
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (this.groupsListBox.SelectedItem != null)
            {
                coGroupsManager.DeleteCOGroup((string)this.groupsListBox.SelectedItem);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        #region UI FORM INITIALIZATION

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Maximum values, with the default minimum of zero, bound the time parts to 0 to 999
        /// days, 0 to 23 hours and 0 to 59 minutes and seconds.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupsListBox = new System.Windows.Forms.ListBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameBox = new System.Windows.Forms.TextBox();
            this.timeLabel = new System.Windows.Forms.Label();
            this.daysBox = new System.Windows.Forms.NumericUpDown();
            this.hoursBox = new System.Windows.Forms.NumericUpDown();
            this.minutesBox = new System.Windows.Forms.NumericUpDown();
            this.secondsBox = new System.Windows.Forms.NumericUpDown();
            this.addButton = new System.Windows.Forms.Button();
            this.changeButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // groupsListBox
            // 
            this.groupsListBox.Location = new System.Drawing.Point(12, 12);
            this.groupsListBox.Name = "groupsListBox";
            this.groupsListBox.Size = new System.Drawing.Size(150, 134);
            this.groupsListBox.TabIndex = 0;
            this.groupsListBox.SelectedIndexChanged += new System.EventHandler(this.groupsListBox_SelectedIndexChanged);
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(170, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.Text = "Name";
            // 
            // nameBox
            // 
            this.nameBox.Location = new System.Drawing.Point(170, 31);
            this.nameBox.Name = "nameBox";
            this.nameBox.Size = new System.Drawing.Size(198, 20);
            this.nameBox.TabIndex = 1;
            // 
            // timeLabel
            // 
            this.timeLabel.AutoSize = true;
            this.timeLabel.Location = new System.Drawing.Point(170, 58);
            this.timeLabel.Name = "timeLabel";
            this.timeLabel.Size = new System.Drawing.Size(190, 13);
            this.timeLabel.Text = "Reschedule time (days, h, min, s)";
            // 
            // daysBox
            // 
            this.daysBox.Location = new System.Drawing.Point(170, 74);
            this.daysBox.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.daysBox.Name = "daysBox";
            this.daysBox.Size = new System.Drawing.Size(45, 20);
            this.daysBox.TabIndex = 2;
            // 
            // hoursBox
            // 
            this.hoursBox.Location = new System.Drawing.Point(221, 74);
            this.hoursBox.Maximum = new decimal(new int[] { 23, 0, 0, 0 });
            this.hoursBox.Name = "hoursBox";
            this.hoursBox.Size = new System.Drawing.Size(45, 20);
            this.hoursBox.TabIndex = 3;
            // 
            // minutesBox
            // 
            this.minutesBox.Location = new System.Drawing.Point(272, 74);
            this.minutesBox.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
            this.minutesBox.Name = "minutesBox";
            this.minutesBox.Size = new System.Drawing.Size(45, 20);
            this.minutesBox.TabIndex = 4;
            // 
            // secondsBox
            // 
            this.secondsBox.Location = new System.Drawing.Point(323, 74);
            this.secondsBox.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
            this.secondsBox.Name = "secondsBox";
            this.secondsBox.Size = new System.Drawing.Size(45, 20);
            this.secondsBox.TabIndex = 5;
            // 
            // addButton
            // 
            this.addButton.Location = new System.Drawing.Point(12, 155);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 6;
            this.addButton.Text = "Add";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // changeButton
            // 
            this.changeButton.Location = new System.Drawing.Point(93, 155);
            this.changeButton.Name = "changeButton";
            this.changeButton.Size = new System.Drawing.Size(75, 23);
            this.changeButton.TabIndex = 7;
            this.changeButton.Text = "Change";
            this.changeButton.UseVisualStyleBackColor = true;
            this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.Location = new System.Drawing.Point(174, 155);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 8;
            this.deleteButton.Text = "Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(293, 155);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 9;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // COGroupsManagementWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 190);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.changeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.secondsBox);
            this.Controls.Add(this.minutesBox);
            this.Controls.Add(this.hoursBox);
            this.Controls.Add(this.daysBox);
            this.Controls.Add(this.timeLabel);
            this.Controls.Add(this.nameBox);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.groupsListBox);
            this.Name = "COGroupsManagementWindow";
            this.Text = "CO Groups Management";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox groupsListBox;
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.TextBox nameBox;
        private System.Windows.Forms.Label timeLabel;
        private System.Windows.Forms.NumericUpDown daysBox;
        private System.Windows.Forms.NumericUpDown hoursBox;
        private System.Windows.Forms.NumericUpDown minutesBox;
        private System.Windows.Forms.NumericUpDown secondsBox;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.Button changeButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button closeButton;

        #endregion
    }
}
