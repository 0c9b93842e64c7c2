/*
 * Represents one row of the main window's schedule list: a panel holding labels for the character,
 * group, scheduled time and countdown, plus buttons to reschedule or delete. Initialize must run
 * before any other call, since it creates the panel and the controls list; SetSchedule then fills
 * the labels, and the owning window calls UpdateCountdown on each tick. Clicking the date switches
 * the row into an edit mode where a date picker and Confirm and Cancel buttons take the place of
 * the date, countdown and buttons. Changes are handed to the SchedulesManager rather than applied
 * to the row itself.
 */
using KlothoTracker.Controller;
using KlothoTracker.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace KlothoTracker.Windows
{
    public class SchedulePanel
    {
        private KlothoTrackerMain klothoTracker;
        /// <summary>
        /// Only its width is read, to size the row panel.
        /// </summary>
        private MainWindow containingWindow;
        private SchedulesManager schedulesManager;
        private Panel panel;
        /// <summary>
        /// Filled in ControlIndex order, because getControl and the index lookups depend on that
        /// order; a new control must go at the same position in both.
        /// </summary>
        private IList<Control> controls;

        /// <summary>
        /// While true, UpdateCountdown leaves the hidden countdown label untouched.
        /// </summary>
        private bool mode; // false = normal, true = reschedule

        /// <summary>
        /// Null until SetSchedule runs; the delete, reschedule, edit and countdown code all read
        /// it.
        /// </summary>
        public Schedule Schedule { get; private set; }

        /// <summary>
        /// Background of rows whose scheduled time has passed.
        /// </summary>
        private Color readyColor = Color.SpringGreen;

        private enum ControlIndex
        {
            CharacterNameLabel, TypeLabel, DateLabel, CountdownLabel, RescheduleButton, DeleteButton, DatePicker, ConfirmButton, CancelButton
        }

        public SchedulePanel(KlothoTrackerMain klothoTracker, MainWindow containingWindow)
        {
            this.containingWindow = containingWindow;
            this.klothoTracker = klothoTracker;
            this.schedulesManager = klothoTracker.SchedulesManager;
        }

        /// <summary>
        /// Lays out columns left to right, each starting 10 pixels after the previous one ends:
        /// character at x = 10, group at 170, date at 280, countdown at 440, Reschedule at 600 and
        /// delete at 690.
        /// </summary>
        public void Initialize()
        {
            int height = 25;
            int offset = 10;

            FontFamily fontFamily = new FontFamily("Arial");
            Font font = new Font(fontFamily, 14, FontStyle.Regular, GraphicsUnit.Pixel);

            Label characterNameLabel = new Label();
            characterNameLabel.Location = new Point(10, 0);
            characterNameLabel.Size = new Size(150, height);
            characterNameLabel.Font = font;
            characterNameLabel.TextAlign = ContentAlignment.MiddleCenter;

            Label typeLabel = new Label();
            typeLabel.Location = new Point(characterNameLabel.Location.X + characterNameLabel.Size.Width + offset, 0);
            typeLabel.Size = new Size(100, height);
            typeLabel.Font = font;
            typeLabel.TextAlign = ContentAlignment.MiddleCenter;

            Label dateLabel = new Label();
            dateLabel.Location = new Point(typeLabel.Location.X + typeLabel.Size.Width + offset, 0);
            dateLabel.Size = new Size(150, height);
            dateLabel.Font = font;
            dateLabel.TextAlign = ContentAlignment.MiddleCenter;
            dateLabel.Click += dateLabel_Click;

            Label countdownLabel = new Label();
            countdownLabel.Location = new Point(dateLabel.Location.X + dateLabel.Size.Width + offset, 0);
            countdownLabel.Size = new Size(150, height);
            countdownLabel.Font = font;
            countdownLabel.TextAlign = ContentAlignment.MiddleCenter;

            Button rescheduleButton = new Button();
            rescheduleButton.Location = new Point(countdownLabel.Location.X + countdownLabel.Size.Width + offset, 0);
            rescheduleButton.Size = new Size(80, height);
            rescheduleButton.UseVisualStyleBackColor = true;
            // Passes the whole schedule to the manager's reschedule; clicking the date instead
            // lets the user pick an exact time.
            rescheduleButton.Click += delegate (object sender, EventArgs args) { schedulesManager.RescheduleSchedule(Schedule); };
            rescheduleButton.Text = "Reschedule";

            Button deleteButton = new Button();
            deleteButton.Location = new Point(rescheduleButton.Location.X + rescheduleButton.Size.Width + offset, 0);
            deleteButton.Size = new Size(height + 5, height);
            deleteButton.UseVisualStyleBackColor = true;
            deleteButton.Click += delegate (object sender, EventArgs args) {
                // Asks for confirmation first; answering No leaves the schedule untouched.
                DialogResult result = MessageBox.Show("Are you sure you want to delete the " + Schedule.COGroup.Name + " schedule of " + Schedule.Character + "?", "Delete Schedule", MessageBoxButtons.YesNo);
                if(result == DialogResult.Yes)
                {
                    schedulesManager.DeleteSchedule(Schedule);
                }
            };

            deleteButton.Text = "X";

            // Edit-mode controls start hidden and disabled: the picker sits over the date label,
            // Confirm over Reschedule, and Cancel at x = 600 + 80 + 10 = 690 over the delete
            // button.
            DateTimePicker datePicker = new DateTimePicker();
            datePicker.Format = DateTimePickerFormat.Custom;
            datePicker.CustomFormat = "dd MMM yyyy, HH:mm:ss";
            datePicker.Location = new Point(dateLabel.Location.X, dateLabel.Location.Y + 3);
            datePicker.Size = new Size(151, height);
            datePicker.Visible = false;
            datePicker.Enabled = false;

            Button confirmButton = new Button();
            confirmButton.Location = rescheduleButton.Location;
            confirmButton.Size = rescheduleButton.Size;
            confirmButton.UseVisualStyleBackColor = true;
            confirmButton.Text = "Confirm";
            confirmButton.Click += confirmButton_Click;
            confirmButton.Visible = false;
            confirmButton.Enabled = false;

            Button cancelButton = new Button();
            cancelButton.Location = new Point(confirmButton.Location.X + confirmButton.Width + offset, 0);
            cancelButton.Size = confirmButton.Size;
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Text = "Cancel";
            cancelButton.Click += cancelButton_Click;
            cancelButton.Visible = false;
            cancelButton.Enabled = false;
            
            this.controls = new List<Control>();
            controls.Add(characterNameLabel);
            controls.Add(typeLabel);
            controls.Add(dateLabel);
            controls.Add(countdownLabel);
            controls.Add(rescheduleButton);
            controls.Add(deleteButton);
            controls.Add(datePicker);
            controls.Add(confirmButton);
            controls.Add(cancelButton);

            this.panel = new Panel();
            // Sized once here from the window's width, less 32 pixels.
            panel.Size = new Size(containingWindow.Size.Width - 32, height);
            foreach (Control control in controls)
            {
                panel.Controls.Add(control);
            }
        }

        /// <summary>
        /// Fills the labels and recomputes the countdown and colour; MainWindow calls it on every
        /// refresh, so a row may switch to a different schedule.
        /// </summary>
        public void SetSchedule(Schedule schedule)
        {
            this.Schedule = schedule;
            controls[(int)ControlIndex.CharacterNameLabel].Text = schedule.Character;
            controls[(int)ControlIndex.TypeLabel].Text = schedule.COGroup.Name;
            // Formatted with the current culture's default date and time pattern.
            controls[(int)ControlIndex.DateLabel].Text = schedule.ScheduledAt.ToString();
            UpdateCountdown();
            if(Schedule.ScheduledAt < DateTime.Now)
            {
                panel.BackColor = readyColor;
            } else
            {
                panel.BackColor = Color.Transparent;
            }
        }

        public void SetPosition(Point position)
        {
            panel.Location = position;
        }

        public void Enable(bool enable)
        {
            panel.Enabled = enable;
        }

        /// <summary>
        /// Formats the time left as days (only when non-zero), hours, minutes and seconds: 1 day 2
        /// h 3 m 4 s ahead gives 1d 2h 3m 4s, and 50 minutes gives 0h 50m 0s. It skips disabled
        /// rows, which MainWindow uses for hidden ones, and rows in edit mode.
        /// </summary>
        public void UpdateCountdown()
        {
            if (mode)
            {
                return;
            }

            if (!panel.Enabled)
            {
                return;
            }

            TimeSpan t = Schedule.ScheduledAt - DateTime.Now;
            StringBuilder builder = new StringBuilder();
            if(t < TimeSpan.Zero)
            {
                // Negated, so the sign goes in the prefix and the parts print as positive; e.g.
                // -1d 2h 0m 5s.
                t = -t;
                builder.Append("-");
            } 
            if (t.Days != 0)
            {
                builder.Append(t.Days.ToString() + "d ");
            }
            builder.Append(t.Hours + "h " + t.Minutes + "m " + t.Seconds + "s");
            controls[(int)ControlIndex.CountdownLabel].Text = builder.ToString();
            // Turns the row green once the scheduled time lies behind the current time.
            if (Schedule.ScheduledAt < DateTime.Now || t.TotalSeconds < 0d)
            {
                panel.BackColor = readyColor;
            } else
            {
                panel.BackColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Exposes the row's panel so the window can position, show, hide and enable it.
        /// </summary>
        public Panel GetPanel
        {
            get { return panel; }
        }

        private void dateLabel_Click(object sender, EventArgs e)
        {
            switchMode(true);
        }

        /// <summary>
        /// Sends the picker's value to the manager, then returns to normal mode; the date label
        /// text changes only when SetSchedule runs again.
        /// </summary>
        private void confirmButton_Click(object sender, EventArgs e)
        {
            schedulesManager.ChangeScheduleTime(Schedule, (getControl(ControlIndex.DatePicker) as DateTimePicker).Value);
            switchMode(false);
        }

        /// <summary>
        /// Leaves edit mode without saving; the picker is reloaded on the next entry.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            switchMode(false);
        }

        private Control getControl(ControlIndex index)
        {
            return controls[(int)index];
        }

        /// <summary>
        /// Swaps the normal and edit controls, toggling Visible and Enabled together so hidden
        /// controls take no input.
        /// </summary>
        private void switchMode(bool mode)
        {
            Control dateLabel = getControl(ControlIndex.DateLabel);
            Control countdownLabel = getControl(ControlIndex.CountdownLabel);
            Control rescheduleButton = getControl(ControlIndex.RescheduleButton);
            Control deleteButton = getControl(ControlIndex.DeleteButton);
            Control datePicker = getControl(ControlIndex.DatePicker);
            Control confirmButton = getControl(ControlIndex.ConfirmButton);
            Control cancelButton = getControl(ControlIndex.CancelButton);

            dateLabel.Visible = !mode;
            dateLabel.Enabled = !mode;
            countdownLabel.Visible = !mode;
            countdownLabel.Enabled = !mode;
            rescheduleButton.Visible = !mode;
            rescheduleButton.Enabled = !mode;
            deleteButton.Visible = !mode;
            deleteButton.Enabled = !mode;
            datePicker.Visible = mode;
            datePicker.Enabled = mode;
            // Loads the current time, so pressing Confirm without a change keeps it.
            if (mode) { (datePicker as DateTimePicker).Value = Schedule.ScheduledAt; }
            confirmButton.Visible = mode;
            confirmButton.Enabled = mode;
            cancelButton.Visible = mode;
            cancelButton.Enabled = mode;

            // Mode is set first, since UpdateCountdown returns early while it is true, so leaving
            // reschedule mode refreshes the countdown at once.
            this.mode = mode;
            if (!mode) { UpdateCountdown(); }
        }
    }
}
