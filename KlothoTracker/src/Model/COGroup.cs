/*
 * Holds a CO group's name and reschedule time, which only the constructor or subclasses can set.
 */
using System;

namespace KlothoTracker.Model
{
    public class COGroup
    {
        public string Name { get; protected set; }
        public TimeSpan RescheduleTime { get; protected set; }



        public COGroup(string name, TimeSpan rescheduleTime)
        {
            Name = name;
            RescheduleTime = rescheduleTime;
        }
    }
}
