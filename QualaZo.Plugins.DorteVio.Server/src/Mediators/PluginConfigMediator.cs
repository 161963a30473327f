/*
 * Re-sends the state of every configured panel whenever the plugin config changes. Closed panels
 * get a closed message. Open panels get converted zone info, or a plain open message when the zone
 * entity cannot be found. It subscribes to the same shared config listener as ParkingZonesMediator
 * and JobManagerSupervisor. The order in which their handlers run follows their subscription
 * order.
 */
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Common.Core;
using QualaZo.Plugins.DorteVio.Common.Listeners;
using QualaZo.Plugins.DorteVio.Common.Services;
using QualaZo.Plugins.DorteVio.Server.Connectivity;
using QualaZo.Plugins.DorteVio.Server.Converters;
using Genetec.Sdk.Entities;
using System;
using QualaZo.Plugins.DorteVio.Server.Helpers;

namespace QualaZo.Plugins.DorteVio.Server.Mediators
{
    public sealed class PluginConfigMediator : IMediator
    {
        private readonly IEntityListener<PluginConfig> m_pluginConfigListener;
        private readonly ILedCountDisplayConnector m_panelConnector;
        private readonly IEngineService m_engineService;
        private readonly IConverter<ParkingZone, Business.ParkingZoneInfo> m_parkingZoneConverter;
        private readonly LoggerWrapper m_logger;

        public PluginConfigMediator(IEntityListener<PluginConfig> pluginConfigListener, ILedCountDisplayConnector panelConnector, IEngineService engineService,
            IConverter<ParkingZone, Business.ParkingZoneInfo> parkingZoneConverter, LoggerWrapper logger)
        {
            m_pluginConfigListener = pluginConfigListener;
            m_panelConnector = panelConnector;
            m_engineService = engineService;
            m_parkingZoneConverter = parkingZoneConverter;
            m_logger = logger;
            m_pluginConfigListener.EntityUpdated += OnPluginConfigUpdated;
        }

        private void OnPluginConfigUpdated(object sender, EventArgs e)
        {
            foreach (var config in m_pluginConfigListener.Entity.PanelConfigs)
            {
                if (VerifyPanelStatusOpen(config))
                {
                    // With as, a missing entity or one that is not a ParkingZone both give null.
                    // Unlike ParkingZonesMediator, this path still sends an open message rather
                    // than skipping the panel.
                    var parkingZone = m_engineService.GetEntity(config.ParkingZoneId) as ParkingZone;
                    if (parkingZone == null)
                    {
                        m_panelConnector.SendOpen(config);

                        continue;
                    }

                    var parkingZoneInfo = m_parkingZoneConverter.From(parkingZone);
                    m_panelConnector.SendParkingZoneInfo(parkingZoneInfo, config);
                }
                else
                {
                    m_panelConnector.SendClosed(config);
                }
            }
        }

        /// <summary>
        /// This applies the same rule as ParkingZonesMediator: an active custom timer means closed,
        /// and unknown statuses count as open.
        /// </summary>
        private bool VerifyPanelStatusOpen(PanelConfig panelConfig)
        {
            switch (panelConfig.PanelStatus)
            {
                case PanelStatus.Open:
                    return true;
                case PanelStatus.Closed:
                    return false;
                case PanelStatus.CustomTimer:
                    return !PanelTimerSettingsHelper.HasActiveTimerNow(panelConfig);
                default:
                    return true;
            }
        }

        public void Dispose()
        {
            m_pluginConfigListener.EntityUpdated -= OnPluginConfigUpdated;
        }
    }
}
