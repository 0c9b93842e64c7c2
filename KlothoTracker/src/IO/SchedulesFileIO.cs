/*
 * Converts schedules to and from lines of schedules.txt. The group field is stored by name and
 * resolved through the COGroupsManager passed in, so groups must be loaded before schedules are
 * read.
 */
using System;
using System.IO;

using KlothoTracker.Model;
using KlothoTracker.Controller;
using KlothoTracker.Utility;

namespace KlothoTracker.IO
{
    public class SchedulesFileIO : DefaultFileIO<Schedule>
    {
        /// <summary>
        /// Used only when parsing, to turn a stored group name back into a COGroup.
        /// </summary>
        private COGroupsManager coGroupManager;

        public SchedulesFileIO(COGroupsManager coGroupManager)
        {
            this.coGroupManager = coGroupManager;
        }

        public static string ScheduleFilePath
        {
            get
            {
                return "schedules.txt";
            }
        }

        public override string FilePath
        {
            get
            {
                return ScheduleFilePath;
            }
        }

        protected override Schedule ParseArgs(string[] args)
        {
            // Schedule is in the format CHARACTER:::CO_GROUP:::YEAR:::MONTH:::DAY:::HOUR:::MINUTE:::SECOND

            if (args.Length != 8)
            {
                KlothoTrackerError.SetMessage("Invalid number of arguments for schedule.");
                return null;
            }

            // A non-numeric part returns null with a message. A number too large for an int throws
            // OverflowException, which is not caught here.
            int year, month, day, hour, minute, second;
            try
            {
                year = int.Parse(args[2]);
                month = int.Parse(args[3]);
                day = int.Parse(args[4]);
                hour = int.Parse(args[5]);
                minute = int.Parse(args[6]);
                second = int.Parse(args[7]);
            }
            catch (FormatException)
            {
                KlothoTrackerError.SetMessage("Given line was not in a correct format for a schedule.");
                return null;
            }

            // An unknown group name returns null without setting a message here.
            COGroup coGroup = coGroupManager.GetCOGroup(args[1]);
            if (coGroup == null)
            {
                return null;
            }

            // Out-of-range parts, such as month 13, throw from this constructor, and ReadFile
            // rejects the line.
            DateTime scheduledAt = new DateTime(year, month, day, hour, minute, second);

            Schedule schedule = new Schedule(args[0], coGroup, scheduledAt);
            return schedule;
        }

        protected override bool WriteLine(StreamWriter file, Schedule item)
        {
            try
            {
                // Each part is written as a plain int with no padding, e.g. minute 5 becomes "5",
                // which int.Parse reads back. Milliseconds are not stored.
                string line =
                    item.Character + Separator +
                    item.COGroup.Name + Separator +
                    item.ScheduledAt.Year + Separator +
                    item.ScheduledAt.Month + Separator +
                    item.ScheduledAt.Day + Separator +
                    item.ScheduledAt.Hour + Separator +
                    item.ScheduledAt.Minute + Separator +
                    item.ScheduledAt.Second;
                file.WriteLine(line);
            }
            catch (Exception e)
            {
                KlothoTrackerError.SetMessage(e.Message);
                return false;
            }

            return true;
        }
    }
}
