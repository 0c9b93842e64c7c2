/*
 * Keeps the in-memory list of schedules in ascending order of due time and saves it to the
 * schedules file. Each change made through the public methods rewrites the whole file and then
 * raises OnScheduleChanged, so listeners see data that is already saved. Loading runs on a
 * BackgroundWorker: the file is read and the list replaced on the worker, then the completion step
 * flags overdue schedules and raises the event on success. UpdateCountdown is polled from outside;
 * it sets TimePassed on overdue schedules so later polls skip them, and can show a tray message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using KlothoTracker.IO;
using KlothoTracker.Model;
using KlothoTracker.Properties;
using KlothoTracker.Utility;

using static System.Windows.Forms.MessageBox;

namespace KlothoTracker.Controller
{
    public class SchedulesManager
    {
        /// <summary>
        /// Ordered ascending by ScheduledAt by SetSchedules, AddSchedule, ChangeScheduleTime and
        /// RescheduleSchedule; DeleteSchedule keeps the existing order.
        /// </summary>
        public List<Schedule> Schedules { get; private set; }

        /// <summary>
        /// Raised after add, delete, time change, reschedule and a successful load; SetSchedules
        /// alone does not raise it.
        /// </summary>
        public event Action OnScheduleChanged;

        private KlothoTrackerMain klothoTracker;

        public SchedulesManager(KlothoTrackerMain klothoTracker)
        {
            this.klothoTracker = klothoTracker;
            Schedules = new List<Schedule>();
        }

        /// <summary>
        /// A schedule due at 12:00:00, checked at 12:00:05, gives a countdown of -5 s, so it is
        /// flagged. Once flagged, later calls skip it. A tray message needs both the caller's
        /// allowNotifications and the user's Notifications setting.
        /// </summary>
        public void UpdateCountdown(bool allowNotifications)
        {
            foreach (Schedule schedule in Schedules)
            {
                if (schedule.TimePassed)
                    continue;

                TimeSpan countdownTime = (schedule.ScheduledAt - DateTime.Now);

                if (countdownTime < TimeSpan.Zero || countdownTime.TotalSeconds < 0)
                {
                    schedule.TimePassed = true;
                    if (allowNotifications && Settings.Default.Notifications)
                    {
                        klothoTracker.ShowTrayMessage(schedule.COGroup.Name + " ready!",
                                schedule.Character + "'s " + schedule.COGroup.Name + " client orders are ready!", 2000, true);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the given list itself as the live list and sorts it in place; it writes no file
        /// and raises no event.
        /// </summary>
        public void SetSchedules(List<Schedule> schedules)
        {
            Schedules = schedules;
            sortSchedules();
        }

        /// <summary>
        /// Returns false, adding nothing, when the group name does not resolve. On success the list
        /// is sorted and the file written before listeners are told.
        /// </summary>
        public bool AddSchedule(string character, string group, DateTime scheduledAt)
        {
            COGroup coGroup = klothoTracker.COGroupsManager.GetCOGroup(group);
            if (coGroup == null)
            {
                return false;
            }

            Schedules.Add(new Schedule(character, coGroup, scheduledAt));
            sortSchedules();
            WriteScheduleFile();

            invokeOnScheduleChanged();

            return true;
        }

        /// <summary>
        /// Removal keeps the remaining items in order, so no re-sort is needed. A schedule that is
        /// not in the list changes nothing, but the file is still rewritten and the event still
        /// raised.
        /// </summary>
        public void DeleteSchedule(Schedule schedule)
        {
            this.Schedules.Remove(schedule);
            WriteScheduleFile();

            invokeOnScheduleChanged();
        }

        /// <summary>
        /// The shared Schedule object is changed in place, so the list must be re-sorted to keep
        /// its order.
        /// </summary>
        public void ChangeScheduleTime(Schedule schedule, DateTime newScheduledAt)
        {
            schedule.ScheduledAt = newScheduledAt;
            sortSchedules();
            WriteScheduleFile();

            invokeOnScheduleChanged();
        }

        /// <summary>
        /// Schedules in the unknown group are left as they are, with no write and no event.
        /// Otherwise the due time becomes now plus the group's RescheduleTime, e.g. Monday 10:00
        /// plus 6 days 22 hours gives the next Monday at 08:00.
        /// </summary>
        public void RescheduleSchedule(Schedule schedule)
        {
            if (schedule.COGroup.Name == COGroupsManager.UnknownCOGroupName)
            {
                return;
            }

            schedule.Reschedule();
            sortSchedules();
            WriteScheduleFile();

            invokeOnScheduleChanged();
        }

        /// <summary>
        /// Returns at once. success and message are locals captured by both lambdas, so the value
        /// set on the worker reaches the completion handler.
        /// </summary>
        public void ReadSchedulesFileAsync()
        {
            Logging.Log("Running thread to read schedules file.");

            BackgroundWorker scheduleWorker = new BackgroundWorker();

            bool success = false;
            string message = "";
            scheduleWorker.DoWork += (sender, args) => scheduleFileReadingFunc(ref success, ref message);
            scheduleWorker.RunWorkerCompleted += (sender, args) => scheduleFileReadingCallback(ref success, ref message);

            scheduleWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Rewrites the entire file from the current list. On failure it logs the error text, which
        /// GetMessage consumes, shows a modal box and returns false.
        /// </summary>
        public bool WriteScheduleFile()
        {
            SchedulesFileIO schedulesFile = new SchedulesFileIO(klothoTracker.COGroupsManager);
            bool success = schedulesFile.WriteFile(Schedules);
            if (!success)
            {
                Logging.Log("Failed to write the schedules file: " + KlothoTrackerError.GetMessage(), LogLevel.ERROR);
                Show("Failed to write the schedules file.\n" +
                    "Unfortunately, some of your schedules or your whole schedules file might be lost.\n" +
                    "You can try to save it again with File->Force Save.\n" +
                    "Please contact us at support@tracker-site.example along with your log file.");
            }

            return success;
        }

        public void EchoContentsToConsole()
        {
            foreach (Schedule schedule in Schedules)
            {
                Console.WriteLine(schedule.ToString());
            }
        }

        /// <summary>
        /// Runs on the worker thread. A missing file counts as success with an empty list. A file
        /// that fails to parse leaves Schedules unchanged and reports failure.
        /// </summary>
        private void scheduleFileReadingFunc(ref bool success, ref string message)
        {
            SchedulesFileIO schedulesFile = new SchedulesFileIO(klothoTracker.COGroupsManager);
            if (!schedulesFile.FileExists())
            {
                SetSchedules(new List<Schedule>());
                success = true;
                Logging.Log("No schedule file found. Starting with empty schedules.");
                return;
            }

            List<Schedule> schedules = schedulesFile.ReadFile();
            if (schedules == null)
            {
                success = false;
                Logging.Log("Failed to read schedules file: " + KlothoTrackerError.GetMessage());
                return;
            }
            
            SetSchedules(schedules);

            success = true;
            Logging.Log("Successfully read the schedules file. Found " + schedules.Count + " schedules.");
        }

        /// <summary>
        /// UpdateCountdown runs before success is checked, so overdue schedules are flagged even
        /// after a failed load; the StartUpNotifications setting decides whether tray messages
        /// appear.
        /// </summary>
        private void scheduleFileReadingCallback(ref bool success, ref string message)
        {
            UpdateCountdown(Settings.Default.StartUpNotifications);
            if (success)
            {
                Logging.Log("Successfully loaded the schedules file.");
                invokeOnScheduleChanged();
                return;
            }

            Logging.Log("Failed to read the schedules file:" + KlothoTrackerError.GetMessage(), LogLevel.ERROR);
        }

        private void sortSchedules()
        {
            Schedules.Sort(new ScheduleSorter());
        }

        private void invokeOnScheduleChanged()
        {
            if (OnScheduleChanged != null)
            {
                OnScheduleChanged();
            }
        }

        /// <summary>
        /// Orders by due time alone and returns 0 for equal times; List.Sort is not stable, so
        /// schedules due at the same moment may swap places.
        /// </summary>
        private class ScheduleSorter : IComparer<Schedule>
        {
            public int Compare(Schedule x, Schedule y)
            {
                if (x.ScheduledAt < y.ScheduledAt)
                    return -1;
                else if (x.ScheduledAt > y.ScheduledAt)
                    return 1;
                else
                    return 0;
            }
        }
    }
}
