/*
 * About dialog with fixed size, read-only text and a Close button. It uses the shared application
 * icon when one was loaded.
 */
using KlothoTracker.Controller;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace KlothoTracker.Windows
{
    public class AboutWindow : Form
    {
        private System.ComponentModel.IContainer components;
        private TextBox textBox1;
        private Button closeButton;

        public AboutWindow()
        {
            this.InitializeComponent();
            // Set after InitializeComponent, so the designer values are kept but the user cannot
            // resize the window.
            FormBorderStyle = FormBorderStyle.FixedSingle;
            // The shared icon may be null, and then the default form icon stays.
            if (KlothoTrackerMain.KlothoIcon != null)
            {
                this.Icon = KlothoTrackerMain.KlothoIcon;
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Frees designer components only on an explicit Dispose, not from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 12);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(263, 80);
            this.textBox1.TabIndex = 0;
            this.textBox1.TabStop = false;
            this.textBox1.Text = "Klotho Tracker Ver 2.0\r\n\r\nWebsite: http://tracker-site.example\r\nLicense: GPL v3\r\nAuth" +
    "ors: Jordan, Casey";
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(103, 98);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // AboutWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(287, 131);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.textBox1);
            this.Name = "AboutWindow";
            this.Text = "About";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
