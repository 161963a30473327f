/*
 * Compares two DateTime values on their date, then hour, minute and second, ignoring fractions of
 * a second. It reports whether timeToCompare comes after baseTime under those checks.
 */
using System;

namespace QualaZo.Plugins.DorteVio.Server.Helpers
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Each early return rejects a case where baseTime is ahead at some field. For example,
        /// baseTime 10:15:30 and timeToCompare 10:14:59 on the same day returns false at the minute
        /// check.
        /// </summary>
        public static bool IsTimeSuperiorTo(this DateTime timeToCompare, DateTime baseTime)
        {
            if (baseTime.Date > timeToCompare.Date)
            {
                return false;
            }

            if (baseTime.Date == timeToCompare.Date && baseTime.Hour > timeToCompare.Hour)
            {
                return false;
            }

            if (baseTime.Date == timeToCompare.Date && baseTime.Hour == timeToCompare.Hour && baseTime.Minute > timeToCompare.Minute)
            {
                return false;
            }

            // On the same day, hour and minute, equal seconds also return false, so 10:15:30
            // against itself is not later, while 10:15:45 against 10:15:30 returns true.
            return !(baseTime.Date == timeToCompare.Date && baseTime.Hour == timeToCompare.Hour && baseTime.Minute == timeToCompare.Minute &&
                   baseTime.Second >= timeToCompare.Second);
        }
    }
}
