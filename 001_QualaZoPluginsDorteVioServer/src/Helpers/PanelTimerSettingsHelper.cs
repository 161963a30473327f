/*
 * Decides whether today's weekly open/closed timer window contains the current local time, using
 * the PanelTimerSettings entry whose DayOfWeek matches today. The start is today at
 * FromHours:FromMinutes, and the end is either today or tomorrow at ToHours:ToMinutes.
 */
using System.Linq;
using QualaZo.Plugins.DorteVio.Common.Business;

namespace QualaZo.Plugins.DorteVio.Server.Helpers
{
    public static class PanelTimerSettingsHelper
    {
        public static bool HasActiveTimerNow(PanelConfig panelConfig)
        {
            var localDateTimeNow = System.DateTime.Now;
            // First throws InvalidOperationException when no entry matches today's DayOfWeek, so
            // every panel needs a setting for each day it is asked about.
            var todayTimerSettings = panelConfig.PanelTimerSettings.First(settings => settings.DayOfWeek == localDateTimeNow.DayOfWeek);

            if (!todayTimerSettings.IsActive)
            {
                return false;
            }

            var startTime =
                new System.DateTime(
                    localDateTimeNow.Year,
                    localDateTimeNow.Month,
                    localDateTimeNow.Day,
                    (int)todayTimerSettings.FromHours,
                    (int)todayTimerSettings.FromMinutes, 0);

            System.DateTime endTime;

            // An end before the start, by hours then minutes, is read as a window that runs past
            // midnight. For example, 22:00 to 06:00 ends at 06:00 the next day.
            if (todayTimerSettings.ToHours < todayTimerSettings.FromHours ||
                (todayTimerSettings.ToHours == todayTimerSettings.FromHours && todayTimerSettings.ToMinutes < todayTimerSettings.FromMinutes))
            {
                var tomorrowLocalDateTimeNow = localDateTimeNow.AddDays(1);
                endTime = new System.DateTime(
                    tomorrowLocalDateTimeNow.Year,
                    tomorrowLocalDateTimeNow.Month,
                    tomorrowLocalDateTimeNow.Day,
                    (int)todayTimerSettings.ToHours,
                    (int)todayTimerSettings.ToMinutes, 0);
            }
            else
            {
                endTime = new System.DateTime(localDateTimeNow.Year,
                    localDateTimeNow.Month,
                    localDateTimeNow.Day,
                    (int)todayTimerSettings.ToHours,
                    (int)todayTimerSettings.ToMinutes, 0);
            }

            // The window is active only when endTime IsTimeSuperiorTo now and startTime is not.
            return endTime.IsTimeSuperiorTo(localDateTimeNow) && !startTime.IsTimeSuperiorTo(localDateTimeNow);
        }
    }
}
