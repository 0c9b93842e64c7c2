/*
 * Stores schedules in a text file with one line each: eight fields joined by ':::', in the order
 * character, type, year, month, day, hour, minute, second. Writing replaces the whole file, and
 * reading rebuilds the list from it. Failures return null or false and leave their reason with
 * KlothoTrackerError, where ScheduleManager reads it back.
 */
using KlothoTracker.Utility;
using System;
using System.Collections.Generic;
using System.IO;

namespace KlothoTracker.IO
{
    public class ScheduleFileIO
    {
        public const string Separator = ":::";

        /// <summary>
        /// This is a relative path, so it is resolved against the process's current directory.
        /// </summary>
        public static string ScheduleFilePath { get { return "schedules.txt"; } }

        public bool ScheduleFileExists()
        {
            return File.Exists(ScheduleFilePath);
        }

        /// <summary>
        /// Read file content into a list
        /// </summary>
        public List<Schedule> ReadScheduleFile()
        {
            // Only errors from opening the file are caught. The not-found cases come before
            // IOException because both derive from it.
            StreamReader reader;
            try
            {
                reader = new StreamReader(ScheduleFilePath);
            }
            catch (FileNotFoundException)
            {
                KlothoTrackerError.SetMessage("Could not find the schedule file.");
                return null;
            }
            catch (DirectoryNotFoundException)
            {
                KlothoTrackerError.SetMessage("Could not find the schedule file.");
                return null;
            }
            catch (IOException)
            {
                KlothoTrackerError.SetMessage("Unable to load the schedule file.");
                return null;
            }

            List<Schedule> schedules = new List<Schedule>();

            // An empty file gives an empty list, not null.
            while (!reader.EndOfStream)
            {
                String line = reader.ReadLine();
                Schedule schedule = readLine(line);
                // One bad line throws away everything read so far, so the caller gets either every
                // schedule or none.
                if (schedule == null)
                {
                    reader.Close();
                    return null;
                }

                schedules.Add(schedule);
            }

            reader.Close();

            return schedules;
        }

        public bool WriteScheduleFile(List<Schedule> schedules)
        {
            StreamWriter scheduleFile;

            try
            {
                // Passing false opens the file for overwrite, so the previous contents are gone as
                // soon as this succeeds.
                scheduleFile = new StreamWriter(ScheduleFilePath, false);
            }
            catch (Exception e)
            {
                KlothoTrackerError.SetMessage("Could not write to the schedules file: " + e.Message);
                return false;
            }

            foreach (var schedule in schedules)
            {
                if (!writeLine(scheduleFile, schedule))
                {
                    return false;
                }
            }

            scheduleFile.Close();

            return true;
        }

        private Schedule readLine(String line)
        {
            // For example, a character name containing ':::' splits into nine fields, and a blank
            // line splits into one. The count check below rejects both.
            String[] args = line.Split(new String[] { Separator }, StringSplitOptions.None);

            if (args.Length != 8)
            {
                KlothoTrackerError.SetMessage("Invalid number of arguments. " + args.Length + " " + line);
                return null;
            }

            int year;
            int month;
            int day;
            int hour;
            int minute;
            int second;

            try
            {
                // Fields 0 and 1 are taken as text, unchanged. Only the six date and time fields
                // must parse as integers.
                year = Int32.Parse(args[2]);
                month = Int32.Parse(args[3]);
                day = Int32.Parse(args[4]);
                hour = Int32.Parse(args[5]);
                minute = Int32.Parse(args[6]);
                second = Int32.Parse(args[7]);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                KlothoTrackerError.SetMessage("Given line was not in a correct format.");
                return null;
            }

            // Parsed values outside the calendar range, such as month 13, reject the line too.
            DateTime dateTime;
            try
            {
                dateTime = new DateTime(year, month, day, hour, minute, second);
            }
            catch (ArgumentOutOfRangeException)
            {
                KlothoTrackerError.SetMessage("Given line holds a date out of range.");
                return null;
            }
            Schedule schedule = new Schedule(args[0], args[1], dateTime);

            return schedule;
        }

        private bool writeLine(StreamWriter scheduleFile, Schedule schedule)
        {
            // Numbers are written without padding, so minute 5 is stored as '5', which Int32.Parse
            // reads back. Anything smaller than a second is dropped, so a reloaded time can be
            // slightly earlier than the one saved.
            scheduleFile.WriteLine(schedule.Character + Separator + schedule.Type + Separator
                                   + schedule.ScheduledAt.Year + Separator + schedule.ScheduledAt.Month
                                   + Separator + schedule.ScheduledAt.Day + Separator + schedule.ScheduledAt.Hour
                                   + Separator + schedule.ScheduledAt.Minute + Separator + schedule.ScheduledAt.Second);
            return true;
        }
    }
}
