/*
 * Window that checks for updates in the background as soon as it is shown. It writes the result
 * into its text box, and it enables Update, which passes the stored download address to the main
 * controller, only when an automatic update is possible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using KlothoTracker.Controller;

namespace KlothoTracker.Windows
{
    public class UpdatesWindow : Form
    {
        private KlothoTrackerMain klothoTracker;
        private string downloadURL;

        public UpdatesWindow(KlothoTrackerMain klothoTracker)
        {
            this.klothoTracker = klothoTracker;
            this.InitializeComponent();
            FormBorderStyle = FormBorderStyle.FixedSingle;
            if (KlothoTrackerMain.KlothoIcon != null)
            {
                this.Icon = KlothoTrackerMain.KlothoIcon;
            }

            // Shown fires after the window is first displayed, so the "Checking for updates..."
            // text is visible while the check runs.
            Shown += new EventHandler(this.UpdatesWindow_Shown);
        }

        private void UpdatesWindow_Shown(object sender, EventArgs e)
        {
            BackgroundWorker updateCheckerThread = new BackgroundWorker();
            // Set on the worker thread and read in the completion handler through the shared
            // closure.
            CheckForUpdateResult result = null;
            updateCheckerThread.DoWork += (eventSender, args) =>
            {
                result = this.klothoTracker.CheckForUpdates();
            };
            // The completion event runs on the thread that started the worker, here the UI thread,
            // so the handler can update controls.
            updateCheckerThread.RunWorkerCompleted += (eventSender, args) =>
            {
                this.updateCheckerThread_RunWorkerCompleted(result, eventSender, args);
            };

            updateCheckerThread.RunWorkerAsync();
        }

        /// <summary>
        /// Builds the text as a status line, a blank line, both versions, then instructions. A
        /// manual-download release returns early, so Update stays disabled.
        /// </summary>
        private void updateCheckerThread_RunWorkerCompleted(CheckForUpdateResult result, object sender, RunWorkerCompletedEventArgs e)
        {
            if (!result.Success)
            {
                textBox.Text = "Failed to check for updates.";
                return;
            }
            
            if (result.ShouldUpdate)
            {
                textBox.Text = "A new version of Klotho Tracker is available.";
            }
            else
            {
                textBox.Text = "Your version of Klotho Tracker is up to date.";
            }
            textBox.Text += Environment.NewLine + Environment.NewLine;

            textBox.Text += "Your version: " + KlothoTrackerMain.Version + Environment.NewLine;
            textBox.Text += "Latest version: " + result.VersionText + Environment.NewLine + Environment.NewLine;

            if (result.ShouldUpdate)
            {
                if (result.ManualDownloadRequired)
                {
                    textBox.Text += "This version requires a manual download. Please visit http://tracker-site.example.";
                    return;
                }
                
                textBox.Text += "Press \"Update\" to update now." +
                    Environment.NewLine +
                    "(This will close Klotho Tracker)";
                // The address is stored before the button is enabled, so a click never sends an
                // unset address.
                this.downloadURL = result.DownloadUrl;
                this.updateButton.Enabled = true;
            }
        }

        private void updateButton_Click(object sender, EventArgs e)
        {
            // Passes the address saved by the last successful check.
            klothoTracker.UpdateKlothoTracker(this.downloadURL);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }
        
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
            this.textBox = new System.Windows.Forms.TextBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.updateButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.Location = new System.Drawing.Point(12, 12);
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.Size = new System.Drawing.Size(292, 107);
            this.textBox.TabIndex = 0;
            this.textBox.TabStop = false;
            this.textBox.Text = "Checking for updates...";
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(94, 125);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // updateButton
            // 
            this.updateButton.Enabled = false;
            this.updateButton.Location = new System.Drawing.Point(13, 126);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(75, 23);
            this.updateButton.TabIndex = 2;
            this.updateButton.Text = "Update";
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // UpdatesWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(315, 160);
            this.Controls.Add(this.updateButton);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.textBox);
            this.Name = "UpdatesWindow";
            this.Text = "Updates";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private TextBox textBox;
        private Button closeButton;
        private Button updateButton;

        #endregion
    }
}
