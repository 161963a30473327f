/*
 * Keeps each LED display in step with the occupancy of its parking zone. At startup,
 * InitParkingZones walks every panel config. It sends converted zone info to open panels and a
 * closed message to closed ones. After that, OnParkingZonesUpdated reacts to zone-invalidation
 * events from the zone listener. It handles only zones that have a panel config, and it sends info
 * only while the panel counts as open. The plugin config is read from the shared config listener
 * on each call, so the latest panel settings always apply. The same open, closed or timer rule is
 * used in both paths.
 */
using System;
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Common.Core;
using QualaZo.Plugins.DorteVio.Common.Listeners;
using QualaZo.Plugins.DorteVio.Common.Services;
using QualaZo.Plugins.DorteVio.Server.Args;
using QualaZo.Plugins.DorteVio.Server.Connectivity;
using QualaZo.Plugins.DorteVio.Server.Converters;
using QualaZo.Plugins.DorteVio.Server.Helpers;
using Genetec.Sdk.Entities;
using System.Linq;

namespace QualaZo.Plugins.DorteVio.Server.Mediators
{
    public sealed class ParkingZonesMediator : IMediator
    {
        private readonly IEntityListener<ParkingZone> m_parkingZonesListener;
        private readonly IEntityListener<PluginConfig> m_pluginConfigListener;
        private readonly IEngineService m_engineService;
        private readonly IConverter<ParkingZone, Business.ParkingZoneInfo> m_parkingZoneConverter;
        private readonly ILedCountDisplayConnector m_panelConnector;
        private readonly LoggerWrapper m_logger;

        public ParkingZonesMediator(
            IEntityListener<ParkingZone> parkingZonesListener,
            IEntityListener<PluginConfig> pluginConfigListener,
            IEngineService engineService,
            IConverter<ParkingZone, Business.ParkingZoneInfo> parkingZoneConverter,
            ILedCountDisplayConnector panelConnector,
            LoggerWrapper logger)
        {
            m_parkingZonesListener = parkingZonesListener;
            m_pluginConfigListener = pluginConfigListener;
            m_engineService = engineService;
            m_parkingZoneConverter = parkingZoneConverter;
            m_panelConnector = panelConnector;
            m_logger = logger;
            // The subscription made here is removed in Dispose, and each resolved instance adds
            // its own handler.
            m_parkingZonesListener.EntityUpdated += OnParkingZonesUpdated;
        }

        public void InitParkingZones()
        {
            // This assumes the config listener has been initialized and that its Entity is not
            // null.
            foreach (var panelConfig in m_pluginConfigListener.Entity.PanelConfigs)
            {
                // A missing zone, or an entity that is not a ParkingZone, is skipped, so that
                // panel receives nothing at startup.
                if (!(m_engineService.GetEntity(panelConfig.ParkingZoneId) is ParkingZone parkingZone))
                {
                    m_logger.TraceWarning($"Parking {panelConfig.ParkingZoneId} seems no longer to exist.");

                    continue;
                }

                if (VerifyPanelStatusOpen(panelConfig))
                {
                    var parkingZoneInfo = m_parkingZoneConverter.From(parkingZone);
                    m_panelConnector.SendParkingZoneInfo(parkingZoneInfo, panelConfig);
                }
                else
                {
                    // Closed panels get an explicit closed message at startup, so the display
                    // shows that state before any timer job runs.
                    m_panelConnector.SendClosed(panelConfig);
                    m_logger.TraceDebug($"Parking {parkingZone.Name} is closed at the moment.");
                }
            }
        }

        private void OnParkingZonesUpdated(object sender, EventArgs e)
        {
            var pluginConfig = m_pluginConfigListener.Entity;
            // The cast assumes the listener always raises ParkingZonesArgs; any other EventArgs
            // would throw InvalidCastException.
            foreach (var zoneId in ((ParkingZonesArgs) e).ModifiedZonesIds)
            {
                if (!(m_engineService.GetEntity(zoneId) is ParkingZone zone))
                {
                    m_logger.TraceWarning($"Parking {zoneId} seems no longer to exist.");

                    continue;
                }

                // Every panel config naming the zone is updated, as in InitParkingZones.
                var configs = pluginConfig.PanelConfigs.Where(panelConfig => panelConfig.ParkingZoneId == zoneId).ToList();
                if (configs.Count == 0)
                {
                    m_logger.TraceDebug($"Parking {zone.Name} has no config.");

                    continue;
                }

                foreach (var config in configs)
                {
                    if (VerifyPanelStatusOpen(config))
                    {
                        var parkingZoneInfo = m_parkingZoneConverter.From(zone);
                        m_panelConnector.SendParkingZoneInfo(parkingZoneInfo, config);
                    }
                    else
                    {
                        // No message is sent while closed, so the display keeps the closed text sent
                        // earlier by startup, the config mediator or the closing job.
                        m_logger.TraceDebug($"Parking {zone.Name} is closed at the moment.");
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the panel should show occupancy right now. For CustomTimer, an active
        /// timer window means closed, so it returns false. Any status not listed counts as open.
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
            m_parkingZonesListener.EntityUpdated -= OnParkingZonesUpdated;
        }
    }
}
