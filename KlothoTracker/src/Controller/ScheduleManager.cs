/*
 * Keeps the schedules sorted by time, saves the whole list to the schedule file after each edit,
 * and then raises OnScheduleChanged. Every edit method runs the same steps in order: change,
 * re-sort, rewrite the file, notify. Because of that order, subscribers always see the sorted list
 * that was just saved. Loading runs on a BackgroundWorker, which replaces the list and then either
 * notifies or logs the reader's error text.
 */
using KlothoTracker.IO;
using KlothoTracker.Utility;
using System;
using System.Collections.Generic;

namespace KlothoTracker.Controller
{
    public class ScheduleManager
    {
        public List<Schedule> Schedules { get; private set; }

        /// <summary>
        /// Takes no arguments, so handlers must re-read Schedules to see the new state.
        /// </summary>
        public event Action OnScheduleChanged;

        /// <summary>
        /// Puts earlier ScheduledAt first and treats equal times as 0. List.Sort is not stable, so
        /// schedules with the same time may swap places on any re-sort.
        /// </summary>
        private class ScheduleSorter : IComparer<Schedule>
        {
            public int Compare(Schedule x, Schedule y)
            {
                if (x.ScheduledAt < y.ScheduledAt)
                {
                    return -1;
                }
                else if (x.ScheduledAt > y.ScheduledAt)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public ScheduleManager()
        {
            Schedules = new List<Schedule>();
        }

        /// <summary>
        /// Keeps the given list itself rather than a copy and sorts it in place. It neither saves
        /// the file nor raises the event.
        /// </summary>
        public void SetSchedules(List<Schedule> schedules)
        {
            Schedules = schedules;
            sortSchedules();
        }

        public void AddSchedule(String character, String type, DateTime scheduledAt)
        {
            Schedules.Add(new Schedule(character, type, scheduledAt));
            sortSchedules();
            WriteScheduleFile();
            invokeOnScheduleChanged();
        }

        /// <summary>
        /// Removing keeps the remaining schedules in order, so no re-sort is needed. Schedule
        /// defines no Equals, so Remove matches by reference. A schedule that is not in the list
        /// leaves it unchanged, but the file is still rewritten and the event still fires.
        /// </summary>
        public void DeleteSchedule(Schedule schedule)
        {
            Schedules.Remove(schedule);
            WriteScheduleFile();
            invokeOnScheduleChanged();
        }

        /// <summary>
        /// Changes the object in place, so Schedules reflects the change only when the object came
        /// from that list. The re-sort then moves it to its new position.
        /// </summary>
        public void ChangeScheduleTime(Schedule schedule, DateTime newScheduledAt)
        {
            schedule.ScheduledAt = newScheduledAt;
            sortSchedules();
            WriteScheduleFile();
            invokeOnScheduleChanged();
        }

        /// <summary>
        /// Sets the time to now plus the cooldown for the type. Any type other than TA or XQ keeps
        /// its time, but the list is still sorted, saved and announced.
        /// </summary>
        public void RescheduleSchedule(Schedule schedule)
        {
            if (schedule.Type == "TA")
            {
                schedule.ScheduledAt = DateTime.Now.Add(KlothoUtility.TACooldown);
            }
            else if (schedule.Type == "XQ")
            {
                schedule.ScheduledAt = DateTime.Now.Add(KlothoUtility.XQCooldown);
            }
            
            sortSchedules();
            WriteScheduleFile();
            invokeOnScheduleChanged();
        }

        /// <summary>
        /// Returns at once. Both handlers close over the same success and message locals, which is
        /// how the worker's result reaches the completion handler.
        /// </summary>
        public void ReadScheduleFileAsync()
        {
            System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();

            bool success = false;
            String message = "";

            backgroundWorker.DoWork +=
                new System.ComponentModel.DoWorkEventHandler((object sender, System.ComponentModel.DoWorkEventArgs args) =>
                {
                    scheduleFileReadingFunc(ref success, ref message);
                });
            backgroundWorker.RunWorkerCompleted +=
                new System.ComponentModel.RunWorkerCompletedEventHandler((object sender, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
                {
                    scheduleFileReadingCallback(ref success, ref message);
                });
            backgroundWorker.RunWorkerAsync();
        }

        public bool WriteScheduleFile()
        {
            ScheduleFileIO io = new ScheduleFileIO();
            return io.WriteScheduleFile(Schedules);
        }

        public void EchoContentsToConsole()
        {
            foreach (var schedule in Schedules)
            {
                Console.WriteLine(schedule.Character + " " + schedule.Type + " " + schedule.ScheduledAt.ToString());
            }
        }

        /// <summary>
        /// A bad line anywhere fails the whole read and leaves Schedules unchanged.
        /// </summary>
        private void scheduleFileReadingFunc(ref bool success, ref String message)
        {
            ScheduleFileIO scheduleFileIO = new ScheduleFileIO();
            if (!scheduleFileIO.ScheduleFileExists())
            {
                //The file doesn't exist; that's okay, it'll get made later when a schedule is entered.
                SetSchedules(new List<Schedule>());
                success = true;
                return;
            }

            List<Schedule> schedules = scheduleFileIO.ReadScheduleFile();
            if (schedules == null)
            {
                success = false;
                // The completion handler logs the message, and Schedules stays empty.
                message = KlothoTrackerError.GetMessage();
                return;
            }

            SetSchedules(schedules);
            success = true;
        }

        private void scheduleFileReadingCallback(ref bool success, ref String message)
        {
            if (success)
            {
                invokeOnScheduleChanged();
            }
            else
            {
                Logging.Log("Failed to read the schedule file: " + message, LogLevel.ERROR);
            }
        }

        private void sortSchedules()
        {
            Schedules.Sort(new ScheduleSorter());
        }

        private void invokeOnScheduleChanged()
        {
            if (OnScheduleChanged != null)
            {
                OnScheduleChanged.Invoke();
            }
        }
    }
}
