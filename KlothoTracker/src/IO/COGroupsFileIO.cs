/*
 * Converts CO groups to and from lines of the form NAME:::DAYS:::HOURS:::MINUTES:::SECONDS in a
 * file named by a relative path. ParseArgs and WriteLine are inverses for whole-second reschedule
 * times.
 */
using System;
using System.IO;

using KlothoTracker.Controller;
using KlothoTracker.Model;
using KlothoTracker.Utility;

namespace KlothoTracker.IO
{
    public class COGroupsFileIO : DefaultFileIO<COGroup>
    {
        public static string COGroupsFilePath
        {
            get
            {
                return "cogroups.txt";
            }
        }

        public override string FilePath
        {
            get
            {
                return COGroupsFilePath;
            }
        }

        /// <summary>
        /// Needs exactly five fields. "X:::6:::22:::0:::0" gives 6 days 22 hours. A non-numeric
        /// field returns null with a message. A value too large for an int throws
        /// OverflowException, which is not caught here.
        /// </summary>
        protected override COGroup ParseArgs(string[] args)
        {
            if (args.Length != 5)
            {
                KlothoTrackerError.SetMessage("Invalid number of arguments for CO group.");
                return null;
            }

            TimeSpan rescheduleTime;
            try
            {
                // TimeSpan normalises its parts, so hours 30 becomes 1 day 6 hours.
                rescheduleTime = new TimeSpan(int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]), int.Parse(args[4]));
            }
            catch (FormatException)
            {
                KlothoTrackerError.SetMessage("Given line was not in a correct format for a CO group.");
                return null;
            }

            COGroup group = new COGroup(args[0], rescheduleTime);
            return group;
        }

        protected override bool WriteLine(StreamWriter file, COGroup item)
        {
            try
            {
                // Writes the Days, Hours, Minutes and Seconds components, so any fraction of a
                // second is dropped.
                string line = item.Name + Separator +
                    item.RescheduleTime.Days + Separator +
                    item.RescheduleTime.Hours + Separator +
                    item.RescheduleTime.Minutes + Separator +
                    item.RescheduleTime.Seconds;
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
