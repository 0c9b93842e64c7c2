/*
 * Settings dialog that loads the notification, logging, update-check and startup choices from the
 * shared default settings into checkboxes and writes them back on Confirm or Apply. Cancel closes
 * without saving, and Apply saves while leaving the dialog open. While it is open, it logs every
 * settings property change through a handler that Dispose detaches. The sound and
 * startup-notification boxes are enabled only while notifications are checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using KlothoTracker.Controller;
using KlothoTracker.Properties;

namespace KlothoTracker.Windows
{
    public class SettingsWindow : Form
    {
        private KlothoTrackerMain klothoTracker;

        private IContainer components;
        private Button confirmButton;
        private Button cancelButton;
        private Button applyButton;
        private CheckBox notificationsCheckbox;
        private CheckBox notificationSoundCheckbox;
        private CheckBox enableLoggingCheckbox;
        private CheckBox runAtStartupCheckbox;
        private CheckBox startupNotificationsCheckBox;
        private CheckBox updatesStartupCheckBox;


        public SettingsWindow(KlothoTrackerMain klothoTracker)
        {
            this.klothoTracker = klothoTracker;
            InitializeComponent();

            if (KlothoTrackerMain.KlothoIcon != null)
                Icon = KlothoTrackerMain.KlothoIcon;

            Properties.Settings settings = Properties.Settings.Default;

            notificationsCheckbox.Checked = settings.Notifications;
            notificationSoundCheckbox.Checked = settings.NotificationSound;
            // The dependent boxes start greyed out when notifications start unchecked; the
            // CheckedChanged handler keeps them in step afterwards.
            notificationSoundCheckbox.Enabled = notificationsCheckbox.Checked;
            startupNotificationsCheckBox.Checked = settings.StartUpNotifications;
            startupNotificationsCheckBox.Enabled = notificationsCheckbox.Checked;
            enableLoggingCheckbox.Checked = settings.Logging;
            updatesStartupCheckBox.Checked = settings.CheckUpdatesOnStartup;
            runAtStartupCheckbox.Checked = settings.RunOnStartup;

            FormBorderStyle = FormBorderStyle.FixedSingle;

            // The subscription is made on the shared settings object; Dispose removes it again.
            settings.PropertyChanged += Default_PropertyChanged;
        }


        /// <summary>
        /// Calls Focus again each time the window loses focus, pulling input back to the dialog.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.Focus();
        }


        /// <summary>
        /// Logs every settings change while the dialog is open, including changes made outside it,
        /// because the handler is attached to the shared default settings object.
        /// </summary>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The new value is read back from the default settings by property name and turned
            // into text for the log line.
            Logging.Log("Changed settings \"" + e.PropertyName + "\" to \"" + Properties.Settings.Default[e.PropertyName].ToString() + "\".");
        }


        private void saveSettings()
        {
            // Set only when logging is switched on, so the restart notice appears only for that
            // change.
            bool loggingChanged = false;
            Properties.Settings settings = Properties.Settings.Default;

            settings.Notifications = notificationsCheckbox.Checked;
            settings.NotificationSound = notificationSoundCheckbox.Checked;
            settings.StartUpNotifications = startupNotificationsCheckBox.Checked;
            // The setting is turned on before the log call and off after it, so in both directions
            // Logging is true while the enabled or disabled line is logged.
            if (settings.Logging != enableLoggingCheckbox.Checked)
            {
                if (enableLoggingCheckbox.Checked)
                {
                    settings.Logging = enableLoggingCheckbox.Checked;
                    loggingChanged = true;
                }
                Logging.Log("Logging " + (enableLoggingCheckbox.Checked ? "enabled." : "disabled."));
                if (!enableLoggingCheckbox.Checked)
                    settings.Logging = enableLoggingCheckbox.Checked;
            }

            settings.CheckUpdatesOnStartup = updatesStartupCheckBox.Checked;

            // The startup registration is changed through the main object only when the value
            // differs, so an unchanged box causes no extra call.
            if (settings.RunOnStartup != runAtStartupCheckbox.Checked)
            {
                settings.RunOnStartup = runAtStartupCheckbox.Checked;
                this.klothoTracker.SetRunOnStartup(settings.RunOnStartup);
            }

            // Save persists the settings; until then the changes live only in memory.
            settings.Save();

            if (loggingChanged)
                MessageBox.Show("Some of the settings will only take effect after restarting Klotho Tracker.");
        }


        private void notificationsCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            notificationSoundCheckbox.Enabled = notificationsCheckbox.Checked;
            startupNotificationsCheckBox.Enabled = notificationsCheckbox.Checked;
        }


        private void confirmButton_Click(object sender, EventArgs e)
        {
            saveSettings();
            Close();
        }


        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }


        private void applyButton_Click(object sender, EventArgs e)
        {
            saveSettings();
        }


        /// <summary>
        /// The settings handler is removed on every Dispose call, not only when disposing is true,
        /// since otherwise the shared settings object would keep this window referenced.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            Properties.Settings.Default.PropertyChanged -= Default_PropertyChanged;
            base.Dispose(disposing);
        }


        /// <summary>
        /// Creates the three buttons along the bottom and the six checkboxes, places the two
        /// notification sub-options indented under notifications, and wires the click and
        /// CheckedChanged handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.confirmButton = new Button();
            this.cancelButton = new Button();
            this.applyButton = new Button();
            this.notificationsCheckbox = new CheckBox();
            this.notificationSoundCheckbox = new CheckBox();
            this.enableLoggingCheckbox = new CheckBox();
            this.runAtStartupCheckbox = new CheckBox();
            this.startupNotificationsCheckBox = new CheckBox();
            this.updatesStartupCheckBox = new CheckBox();
            this.SuspendLayout();
            // 
            // confirmButton
            // 
            this.confirmButton.Location = new Point(13, 161);
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.Size = new Size(75, 23);
            this.confirmButton.TabIndex = 0;
            this.confirmButton.Text = "Confirm";
            this.confirmButton.UseVisualStyleBackColor = true;
            this.confirmButton.Click += new EventHandler(this.confirmButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new Point(94, 161);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 23);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // applyButton
            // 
            this.applyButton.Location = new Point(175, 161);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new Size(75, 23);
            this.applyButton.TabIndex = 2;
            this.applyButton.Text = "Apply";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new EventHandler(this.applyButton_Click);
            // 
            // notificationsCheckbox
            // 
            this.notificationsCheckbox.AutoSize = true;
            this.notificationsCheckbox.Location = new Point(12, 13);
            this.notificationsCheckbox.Name = "notificationsCheckbox";
            this.notificationsCheckbox.Size = new Size(112, 17);
            this.notificationsCheckbox.TabIndex = 3;
            this.notificationsCheckbox.Text = "Show notifications";
            this.notificationsCheckbox.UseVisualStyleBackColor = true;
            this.notificationsCheckbox.CheckedChanged += new EventHandler(this.notificationsCheckbox_CheckedChanged);
            // 
            // notificationSoundCheckbox
            // 
            this.notificationSoundCheckbox.AutoSize = true;
            this.notificationSoundCheckbox.Location = new Point(32, 36);
            this.notificationSoundCheckbox.Name = "notificationSoundCheckbox";
            this.notificationSoundCheckbox.Size = new Size(137, 17);
            this.notificationSoundCheckbox.TabIndex = 4;
            this.notificationSoundCheckbox.Text = "Play notification sounds";
            this.notificationSoundCheckbox.UseVisualStyleBackColor = true;
            // 
            // enableLoggingCheckbox
            // 
            this.enableLoggingCheckbox.AutoSize = true;
            this.enableLoggingCheckbox.Location = new Point(12, 82);
            this.enableLoggingCheckbox.Name = "enableLoggingCheckbox";
            this.enableLoggingCheckbox.Size = new Size(96, 17);
            this.enableLoggingCheckbox.TabIndex = 5;
            this.enableLoggingCheckbox.Text = "Enable logging";
            this.enableLoggingCheckbox.UseVisualStyleBackColor = true;
            // 
            // runAtStartupCheckbox
            // 
            this.runAtStartupCheckbox.AutoSize = true;
            this.runAtStartupCheckbox.Location = new Point(13, 129);
            this.runAtStartupCheckbox.Name = "runAtStartupCheckbox";
            this.runAtStartupCheckbox.Size = new Size(137, 17);
            this.runAtStartupCheckbox.TabIndex = 6;
            this.runAtStartupCheckbox.Text = "Run at windows startup";
            this.runAtStartupCheckbox.UseVisualStyleBackColor = true;
            // 
            // startupNotificationsCheckBox
            // 
            this.startupNotificationsCheckBox.AutoSize = true;
            this.startupNotificationsCheckBox.Location = new Point(32, 59);
            this.startupNotificationsCheckBox.Name = "startupNotificationsCheckBox";
            this.startupNotificationsCheckBox.Size = new Size(176, 17);
            this.startupNotificationsCheckBox.TabIndex = 7;
            this.startupNotificationsCheckBox.Text = "Notifications on application start";
            this.startupNotificationsCheckBox.UseVisualStyleBackColor = true;
            // 
            // updatesStartupCheckBox
            // 
            this.updatesStartupCheckBox.AutoSize = true;
            this.updatesStartupCheckBox.Location = new Point(12, 106);
            this.updatesStartupCheckBox.Name = "updatesStartupCheckBox";
            this.updatesStartupCheckBox.Size = new Size(163, 17);
            this.updatesStartupCheckBox.TabIndex = 8;
            this.updatesStartupCheckBox.Text = "Check for updates on startup";
            this.updatesStartupCheckBox.UseVisualStyleBackColor = true;
            // 
            // SettingsWindow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(262, 196);
            this.Controls.Add(this.updatesStartupCheckBox);
            this.Controls.Add(this.startupNotificationsCheckBox);
            this.Controls.Add(this.runAtStartupCheckbox);
            this.Controls.Add(this.enableLoggingCheckbox);
            this.Controls.Add(this.notificationSoundCheckbox);
            this.Controls.Add(this.notificationsCheckbox);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.confirmButton);
            this.Name = "SettingsWindow";
            this.Text = "Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
