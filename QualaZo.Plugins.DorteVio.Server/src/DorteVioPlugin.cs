/*
 * Hosts the plugin and drives its startup order. It initializes the engine service first, because
 * the listeners and mediators depend on it. It then starts a background fill of the parking-zone
 * cache and initializes both listeners with the plugin GUID. Next it resolves the mediators, whose
 * constructors subscribe to the listeners, and pushes the current state to every display. It
 * starts the job scheduler last. Disposing the plugin unhooks the job error handler, stops the
 * scheduler and disposes the container with the services it built.
 */
using Autofac;
using QualaZo.Plugins.DorteVio.Common.Listeners;
using QualaZo.Plugins.DorteVio.Common.Services;
using QualaZo.Plugins.DorteVio.Server.Jobs;
using QualaZo.Plugins.DorteVio.Server.Mediators;
using Genetec.Sdk;
using Genetec.Sdk.EventsArgs;
using Genetec.Sdk.Plugin;
using System.Threading.Tasks;
using QualaZo.Plugins.DorteVio.Common.Business;
using FluentScheduler;

namespace QualaZo.Plugins.DorteVio.Server
{
    [PluginProperty(typeof(DorteVioPluginDescriptor))]
    public class DorteVioPlugin : Plugin
    {
        private readonly IContainer m_container;

        private IEntityListener<PluginConfig> m_pluginConfigEntityListener;
        private ParkingZonesMediator m_parkingZonesMediator;
        private IMediator m_pluginConfigMediator;
        private IEngineService m_engineService;
        private IJobManagerSupervisor m_jobManagerSupervisor;

        public DorteVioPlugin()
        {
            // The lambda defers reading Logger until the container first resolves it, after the
            // base Plugin has been constructed.
            m_container = ContainerInitializer.Initialize(() => Logger);
        }

        protected override void OnPluginStart()
        {
            ModifyPluginState(new PluginStateEntry("PluginStartState", "Plugin has started"));
            m_engineService = m_container.Resolve<IEngineService>();
            m_engineService.Initialize(Engine);

            // The task is not awaited, so the cache fill can still be running when InitParkingZones
            // reads zones below.
            FillUpCaches();

            m_pluginConfigEntityListener = m_container.Resolve<IEntityListener<PluginConfig>>();
            m_pluginConfigEntityListener.Initialize(PluginGuid);

            var parkingZonesEntityListener = m_container.Resolve<IEntityListener<Genetec.Sdk.Entities.ParkingZone>>();
            parkingZonesEntityListener.Initialize(PluginGuid);

            // Resolving the mediators subscribes them to the listeners, so these resolves must
            // come after both listeners are initialized.
            m_parkingZonesMediator = m_container.Resolve<ParkingZonesMediator>();
            m_pluginConfigMediator = m_container.Resolve<PluginConfigMediator>();
            // This is the startup push of occupancy or closed state to every configured panel;
            // later changes arrive only through listener events.
            m_parkingZonesMediator.InitParkingZones();

            InitScheduler();

            void FillUpCaches() => Task.Run(() => m_engineService.FillUpCacheForEntityTypeAsync(EntityType.ParkingZone));

            void InitScheduler()
            {
                // The scheduler is started before UpdateSchedules, which clears all jobs and adds
                // the timer jobs from the current config.
                JobManager.Initialize();
                JobManager.JobException += OnJobException;
                m_jobManagerSupervisor = m_container.Resolve<IJobManagerSupervisor>();
                m_jobManagerSupervisor.UpdateSchedules();
            }
        }

        protected override void OnQueryReceived(ReportQueryReceivedEventArgs args)
        {
            Logger.TraceWarning("OnQueryReceived is not implemented");
        }

        /// <summary>
        /// Receives failures from any scheduled job, including the panel open and close jobs, and
        /// only logs them.
        /// </summary>
        private void OnJobException(JobExceptionInfo obj)
        {
            Logger.TraceError(obj.Exception, "An error occurred in one of the cleanup jobs");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                JobManager.JobException -= OnJobException;
                JobManager.Stop();
                m_container.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
