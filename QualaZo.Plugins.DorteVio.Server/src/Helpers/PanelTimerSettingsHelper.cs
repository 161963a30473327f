/*
 * Decides whether a weekly open/closed timer window contains the current local time: yesterday's
 * entry when its window runs past midnight into today, or the PanelTimerSettings entry whose
 * DayOfWeek matches today. Today's start is today at FromHours:FromMinutes, and its end is either
 * today or tomorrow at ToHours:ToMinutes. EndsNextDay tells such a window, here and for the jobs.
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

            // Yesterday's window that runs past midnight stays active until its end today. For
            // example, Friday 22:00 to 06:00 is still active on Saturday at 02:00.
            var yesterdayTimerSettings = panelConfig.PanelTimerSettings.FirstOrDefault(settings => settings.DayOfWeek == localDateTimeNow.AddDays(-1).DayOfWeek);
            if (yesterdayTimerSettings != null && yesterdayTimerSettings.IsActive && EndsNextDay(yesterdayTimerSettings) &&
                new System.DateTime(localDateTimeNow.Year, localDateTimeNow.Month, localDateTimeNow.Day,
                    yesterdayTimerSettings.ToHours, yesterdayTimerSettings.ToMinutes, 0).IsTimeSuperiorTo(localDateTimeNow))
            {
                return true;
            }

            if (!todayTimerSettings.IsActive)
            {
                return false;
            }

            var startTime =
                new System.DateTime(
                    localDateTimeNow.Year,
                    localDateTimeNow.Month,
                    localDateTimeNow.Day,
                    todayTimerSettings.FromHours,
                    todayTimerSettings.FromMinutes, 0);

            System.DateTime endTime;

            if (EndsNextDay(todayTimerSettings))
            {
                var tomorrowLocalDateTimeNow = localDateTimeNow.AddDays(1);
                endTime = new System.DateTime(
                    tomorrowLocalDateTimeNow.Year,
                    tomorrowLocalDateTimeNow.Month,
                    tomorrowLocalDateTimeNow.Day,
                    todayTimerSettings.ToHours,
                    todayTimerSettings.ToMinutes, 0);
            }
            else
            {
                endTime = new System.DateTime(localDateTimeNow.Year,
                    localDateTimeNow.Month,
                    localDateTimeNow.Day,
                    todayTimerSettings.ToHours,
                    todayTimerSettings.ToMinutes, 0);
            }

            // The window is active only when endTime IsTimeSuperiorTo now and startTime is not.
            return endTime.IsTimeSuperiorTo(localDateTimeNow) && !startTime.IsTimeSuperiorTo(localDateTimeNow);
        }

        /// <summary>
        /// An end before the start, by hours then minutes, is read as a window that runs past
        /// midnight. For example, 22:00 to 06:00 ends at 06:00 the next day.
        /// </summary>
        public static bool EndsNextDay(PanelTimerSettings settings)
        {
            return settings.ToHours < settings.FromHours ||
                   (settings.ToHours == settings.FromHours && settings.ToMinutes < settings.FromMinutes);
        }
    }
}
