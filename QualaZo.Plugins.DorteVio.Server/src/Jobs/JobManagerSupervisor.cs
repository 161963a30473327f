/*
 * Rebuilds the FluentScheduler job set from the plugin config. This happens once at startup and
 * again on every config update. Each rebuild first removes all jobs. Then, for each CustomTimer
 * panel, every active timer setting gets a weekly closing job at its start time and a weekly
 * opening job at its end time. A window whose end is earlier than its start runs overnight, so its
 * opening job moves to the next day. Each job keeps the PanelConfig instance it was built with
 * until the next rebuild.
 */
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Common.Core;
using QualaZo.Plugins.DorteVio.Common.Listeners;
using QualaZo.Plugins.DorteVio.Server.Connectivity;
using QualaZo.Plugins.DorteVio.Server.Helpers;
using FluentScheduler;
using System;
using System.Linq;

namespace QualaZo.Plugins.DorteVio.Server.Jobs
{
    public sealed class JobManagerSupervisor : IJobManagerSupervisor
    {
        private readonly IEntityListener<PluginConfig> m_pluginConfigListener;
        private readonly ILedCountDisplayConnector m_ledCountDisplayConnector;
        private readonly LoggerWrapper m_logger;

        public JobManagerSupervisor(IEntityListener<PluginConfig> pluginConfigListener,
            ILedCountDisplayConnector ledCountDisplayConnector,
            LoggerWrapper logger)
        {
            m_pluginConfigListener = pluginConfigListener;
            m_ledCountDisplayConnector = ledCountDisplayConnector;
            m_logger = logger;
            m_pluginConfigListener.EntityUpdated += OnPluginConfigUpdated;
        }

        public void UpdateSchedules()
        {
            var pluginConfig = m_pluginConfigListener.Entity;
            m_logger.TraceDebug("Removed all schedules.");
            // JobManager is static, so this clears every job in the process, not only those this
            // class added.
            JobManager.RemoveAllJobs();

            // Panels set to Open or Closed get no jobs, so switching a panel away from CustomTimer
            // stops its timers at the next rebuild.
            foreach (var panelConfig in pluginConfig.PanelConfigs.Where(panelConfig => panelConfig.PanelStatus == PanelStatus.CustomTimer))
            {
                CreateSchedulesForTimerSettings(panelConfig);
            }
        }

        private void CreateSchedulesForTimerSettings(PanelConfig panelConfig)
        {
            foreach (var panelTimerSetting in panelConfig.PanelTimerSettings)
            {
                if (!panelTimerSetting.IsActive)
                {
                    continue;
                }

                DayOfWeek toDayOfWeek;
                // The end is compared with the start by hours, then minutes. A Friday window from
                // 22:00 to 06:00 ends before it starts, so its opening job runs Saturday at 06:00,
                // and so does a window from 10:30 to 10:15 on the next day at 10:15.
                if (PanelTimerSettingsHelper.EndsNextDay(panelTimerSetting))
                {
                    // Saturday is the last value of DayOfWeek, so adding one would go past Sunday;
                    // the wrap is set explicitly.
                    if (panelTimerSetting.DayOfWeek == DayOfWeek.Saturday)
                    {
                        toDayOfWeek = DayOfWeek.Sunday;
                    }
                    else
                    {
                        toDayOfWeek = panelTimerSetting.DayOfWeek + 1;
                    }
                }
                else
                {
                    toDayOfWeek = panelTimerSetting.DayOfWeek;
                }

                // The closing job fires weekly on the setting's own day at the window start.
                JobManager.AddJob(new PanelTimerClosedJob(m_ledCountDisplayConnector, panelConfig),
                    schedule => schedule.ToRunEvery(0)
                        .Weeks()
                        .On(panelTimerSetting.DayOfWeek)
                        .At(panelTimerSetting.FromHours, panelTimerSetting.FromMinutes)
                );

                // The opening job fires weekly on the computed day at the window end.
                JobManager.AddJob(
                    new PanelTimerOpenJob(m_ledCountDisplayConnector, panelConfig),
                    schedule => schedule.ToRunEvery(0)
                        .Weeks()
                        .On(toDayOfWeek)
                        .At(panelTimerSetting.ToHours, panelTimerSetting.ToMinutes)
                );

                m_logger.TraceDebug($"Created {panelConfig.Name} schedule");
            }
        }

        /// <summary>
        /// Any config change rebuilds every schedule from the listener's current Entity.
        /// </summary>
        private void OnPluginConfigUpdated(object sender, EventArgs e)
        {
            UpdateSchedules();
        }

        public void Dispose()
        {
            m_pluginConfigListener.EntityUpdated -= OnPluginConfigUpdated;
        }
    }
}
