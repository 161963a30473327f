/*
 * Stand-in for the FluentScheduler package, which no registry serves: only the members the
 * project calls, with the scheduling handed on to an in-memory Quartz scheduler. The one schedule
 * form the project uses, ToRunEvery(0).Weeks().On(day).At(hours, minutes), becomes a weekly
 * Quartz trigger at that day and local time. A job's exception raises JobException instead of
 * escaping.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;

namespace FluentScheduler
{
    public interface IJob
    {
        void Execute();
    }

    public class JobExceptionInfo
    {
        public Exception Exception { get; set; }
    }

    public class Schedule
    {
        internal DayOfWeek Day { get; private set; }
        internal int Hours { get; private set; }
        internal int Minutes { get; private set; }

        public DateTime NextRun { get; internal set; }

        // Every schedule is weekly, so the interval and the unit only carry the chain on.
        public Schedule ToRunEvery(int interval) => this;

        public Schedule Weeks() => this;

        public Schedule On(DayOfWeek day)
        {
            Day = day;
            return this;
        }

        public Schedule At(int hours, int minutes)
        {
            Hours = hours;
            Minutes = minutes;
            return this;
        }
    }

    public static class JobManager
    {
        private static IScheduler s_scheduler;

        public static event Action<JobExceptionInfo> JobException;

        /// <summary>Host side: the next run, in local time, of every scheduled job.</summary>
        public static IEnumerable<Schedule> AllSchedules =>
            s_scheduler.GetTriggerKeys(GroupMatcher<TriggerKey>.AnyGroup()).GetAwaiter().GetResult()
                .Select(key => s_scheduler.GetTrigger(key).GetAwaiter().GetResult().GetNextFireTimeUtc())
                .Select(nextRun => new Schedule { NextRun = nextRun.Value.LocalDateTime })
                .ToList();

        public static void Initialize()
        {
            var properties = new NameValueCollection { ["quartz.scheduler.instanceName"] = Guid.NewGuid().ToString() };
            s_scheduler = new StdSchedulerFactory(properties).GetScheduler().GetAwaiter().GetResult();
            s_scheduler.Start().GetAwaiter().GetResult();
        }

        public static void AddJob(IJob job, Action<Schedule> schedule)
        {
            var weekly = new Schedule();
            schedule(weekly);
            var detail = JobBuilder.Create<QuartzJob>().Build();
            detail.JobDataMap[nameof(IJob)] = job;
            var trigger = TriggerBuilder.Create()
                .WithSchedule(CronScheduleBuilder.WeeklyOnDayAndHourAndMinute(weekly.Day, weekly.Hours, weekly.Minutes)
                    .InTimeZone(TimeZoneInfo.Local))
                .Build();
            s_scheduler.ScheduleJob(detail, trigger).GetAwaiter().GetResult();
        }

        public static void RemoveAllJobs()
        {
            s_scheduler.Clear().GetAwaiter().GetResult();
        }

        public static void Stop()
        {
            s_scheduler.Shutdown().GetAwaiter().GetResult();
        }

        private sealed class QuartzJob : Quartz.IJob
        {
            public Task Execute(IJobExecutionContext context)
            {
                try
                {
                    ((IJob)context.MergedJobDataMap[nameof(IJob)]).Execute();
                }
                catch (Exception exception)
                {
                    JobException?.Invoke(new JobExceptionInfo { Exception = exception });
                }

                return Task.CompletedTask;
            }
        }
    }
}
