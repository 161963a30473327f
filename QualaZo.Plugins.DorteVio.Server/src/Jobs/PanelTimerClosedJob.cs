/*
 * A scheduled job that sends the closed message to one panel when its timer window starts. It
 * holds the PanelConfig captured when the job was scheduled, so config edits reach it only after
 * JobManagerSupervisor rebuilds its jobs.
 */
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Server.Connectivity;
using FluentScheduler;

namespace QualaZo.Plugins.DorteVio.Server.Jobs
{
    public sealed class PanelTimerClosedJob : IJob
    {
        private readonly ILedCountDisplayConnector m_ledCountDisplayConnector;
        private readonly PanelConfig m_panelConfig;

        public PanelTimerClosedJob(ILedCountDisplayConnector ledCountDisplayConnector, PanelConfig panelConfig)
        {
            m_ledCountDisplayConnector = ledCountDisplayConnector;
            m_panelConfig = panelConfig;
        }

        public void Execute()
        {
            m_ledCountDisplayConnector.SendClosed(m_panelConfig);
        }
    }
}
