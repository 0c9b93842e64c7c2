/*
 * Holds one tracked entry: a character, a type and a due time, plus a countdown and a one-line
 * text form.
 */
using System;

namespace KlothoTracker
{
    public class Schedule
    {
        public String Character { get; set; }

        public string Type { get; set; }

        public DateTime ScheduledAt { get; set; }

        public Schedule(String character, string type, DateTime scheduledAt)
        {
            Character = character;
            Type = type;
            ScheduledAt = scheduledAt;
        }

        /// <summary>
        /// Negative while the due time is still ahead, positive once it has passed.
        /// </summary>
        public TimeSpan CountdownTime()
        {
            return DateTime.Now - ScheduledAt;
        }

        public string ToString()
        {
            return Character + " " + Type + " " + ScheduledAt.ToString();
        }
    }
}
