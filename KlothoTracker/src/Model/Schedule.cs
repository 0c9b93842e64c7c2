/*
 * Holds one character's timer for a CO group: its due time, its group, and a flag marking that the
 * time has been reached.
 */
namespace KlothoTracker.Model
{
    using System;

    public class Schedule
    {
        public string Character { get; set; }

        public COGroup COGroup { get; set; }

        public DateTime ScheduledAt { get; set; }

        /// <summary>
        /// Set by SchedulesManager.UpdateCountdown once the due time is reached.
        /// </summary>
        public bool TimePassed { get; set; }

        public Schedule(string character, COGroup coGroup, DateTime scheduledAt)
        {
            this.Character = character;
            this.COGroup = coGroup;
            this.ScheduledAt = scheduledAt;
        }

        /// <summary>
        /// Subtracts the due time from now, so the result is negative while the schedule is still
        /// pending.
        /// </summary>
        public TimeSpan CountdownTime()
        {
            return DateTime.Now - this.ScheduledAt;
        }

        /// <summary>
        /// Moves the due time to now plus the group's reschedule interval; TimePassed is not
        /// changed here.
        /// </summary>
        public void Reschedule()
        {
            this.ScheduledAt = DateTime.Now + this.COGroup.RescheduleTime;
        }

        public string ToString()
        {
            return this.Character + " " +  COGroup.Name + " " + this.ScheduledAt.ToString();
        }
    }
}
