using System;

namespace KlothoTracker.Utility
{
    public static class KlothoUtility
    {
        /// <summary>
        /// Both cooldowns are 6 days 22 hours, which is 166 hours.
        /// </summary>
        public static TimeSpan TACooldown
        {
            get { return new TimeSpan(6, 22, 0, 0); }
        }

        public static TimeSpan XQCooldown
        {
            get { return new TimeSpan(6, 22, 0, 0); }
        }
    }
}
