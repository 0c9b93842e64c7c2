/*
 * Dialog for entering a character, a CO group and a due time, which it passes to
 * SchedulesManager.AddSchedule. Initialize must be called after construction and before Confirm,
 * because it supplies the managers and fills the group list. The window closes after Confirm
 * whether or not the add succeeded.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using KlothoTracker.Controller;
using KlothoTracker.Utility;

namespace KlothoTracker.Windows
{
    public class AddScheduleWindow : Form
    {
        private SchedulesManager scheduleManager;
        private COGroupsManager coGroupManager;

        public AddScheduleWindow()
        {
            this.InitializeComponent();
            if (KlothoTrackerMain.KlothoIcon != null)
            {
                this.Icon = KlothoTrackerMain.KlothoIcon;
            }
        }

        /// <summary>
        /// Fills the group list, skipping the unknown group, and selects the first entry if any.
        /// The due time defaults to now plus 6 days 22 hours.
        /// </summary>
        public void Initialize(SchedulesManager scheduleManager, COGroupsManager coGroupManager)
        {
            this.scheduleManager = scheduleManager;
            this.coGroupManager = coGroupManager;

            foreach (string coGroup in this.coGroupManager.GetPossibleGroups)
            {
                if (coGroup != COGroupsManager.UnknownCOGroupName)
                {
                    this.typeComboBox.Items.Add(coGroup);
                }
            }
            // With no groups loaded, nothing is selected, and Confirm then sends the unknown group
            // name.
            if (this.typeComboBox.Items.Count != 0)
            {
                this.typeComboBox.SelectedIndex = 0;
            }

            this.datePicker.Value = DateTime.Now.Add(KlothoUtility.TACooldown);
        }

        #region UI EVENTS

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void confirmButton_Click(object sender, EventArgs e)
        {
            // AddSchedule returns false only when the group name does not resolve to a group.
            bool success = this.scheduleManager.AddSchedule(
                this.characterBox.Text, 
                this.typeComboBox.SelectedItem == null ? COGroupsManager.UnknownCOGroupName : this.typeComboBox.SelectedItem.ToString(), 
                this.datePicker.Value
                );

            if (success)
            {
                Logging.Log("Successfully added a new schedule: "
                    + this.characterBox.Text + " " +
                    (this.typeComboBox.SelectedItem == null ? COGroupsManager.UnknownCOGroupName : this.typeComboBox.SelectedItem.ToString())
                    + " " + this.datePicker.Value.ToLongDateString());
            }
            else
            {
                // GetMessage returns the last error text and clears it.
                string message = "Failed to add schedule: " + KlothoTrackerError.GetMessage();
                Logging.Log(message, LogLevel.ERROR);
                MessageBox.Show(message);
            }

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
            // Frees designer components only on an explicit Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.characterBox = new System.Windows.Forms.TextBox();
            this.datePicker = new System.Windows.Forms.DateTimePicker();
            this.confirmButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.typeComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // characterBox
            // 
            this.characterBox.Location = new System.Drawing.Point(12, 12);
            this.characterBox.Name = "characterBox";
            this.characterBox.Size = new System.Drawing.Size(159, 20);
            this.characterBox.TabIndex = 0;
            this.characterBox.Text = "Character";
            // 
            // datePicker
            // 
            this.datePicker.CustomFormat = "dd MMM yyyy, HH:mm:ss";
            this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.datePicker.Location = new System.Drawing.Point(293, 13);
            this.datePicker.Name = "datePicker";
            this.datePicker.Size = new System.Drawing.Size(162, 20);
            this.datePicker.TabIndex = 2;
            // 
            // confirmButton
            // 
            this.confirmButton.Location = new System.Drawing.Point(13, 39);
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.Size = new System.Drawing.Size(75, 23);
            this.confirmButton.TabIndex = 3;
            this.confirmButton.Text = "Confirm";
            this.confirmButton.UseVisualStyleBackColor = true;
            this.confirmButton.Click += new System.EventHandler(this.confirmButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(96, 39);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // typeComboBox
            // 
            this.typeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.typeComboBox.FormattingEnabled = true;
            this.typeComboBox.Location = new System.Drawing.Point(178, 12);
            this.typeComboBox.Name = "typeComboBox";
            this.typeComboBox.Size = new System.Drawing.Size(109, 21);
            this.typeComboBox.TabIndex = 1;
            // 
            // AddScheduleWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(467, 70);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.confirmButton);
            this.Controls.Add(this.datePicker);
            this.Controls.Add(this.typeComboBox);
            this.Controls.Add(this.characterBox);
            this.Name = "AddScheduleWindow";
            this.Text = "Add Schedule";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Assigned in InitializeComponent; no components are added to it in this code, so it stays
        /// null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox characterBox;
        private System.Windows.Forms.DateTimePicker datePicker;
        private System.Windows.Forms.Button confirmButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ComboBox typeComboBox;

        #endregion

    }
}
