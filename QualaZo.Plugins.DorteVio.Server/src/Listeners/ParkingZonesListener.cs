/*
 * Turns the engine's entity-invalidation events into zone update notifications. Each batch is
 * filtered to parking zones, and EntityUpdated is raised with a ParkingZonesArgs carrying their
 * GUIDs. Initialize must be called before any event is raised, because that is where it subscribes
 * to the engine. Dispose removes the subscription.
 */
using QualaZo.Plugins.DorteVio.Common.Core;
using QualaZo.Plugins.DorteVio.Common.Listeners;
using QualaZo.Plugins.DorteVio.Common.Services;
using QualaZo.Plugins.DorteVio.Server.Args;
using Genetec.Sdk;
using Genetec.Sdk.Entities;
using System;
using System.Linq;

namespace QualaZo.Plugins.DorteVio.Server.Listeners
{
    public sealed class ParkingZonesListener : IEntityListener<ParkingZone>
    {
        private readonly IEngineService m_engineService;
        private readonly LoggerWrapper m_logger;

        public event EventHandler<EventArgs> EntityUpdated;

        /// <summary>
        /// This is always null; subscribers take the changed zone GUIDs from the event args
        /// instead.
        /// </summary>
        public ParkingZone Entity => null;

        private Guid m_pluginGuid;

        public ParkingZonesListener(IEngineService engineService, LoggerWrapper logger)
        {
            m_engineService = engineService;
            m_logger = logger;
        }

        public void Initialize(Guid pluginGuid)
        {
            m_pluginGuid = pluginGuid;
            m_engineService.EntitiesInvalidated += EngineOnEntitiesInvalidated;
        }

        private void EngineOnEntitiesInvalidated(object sender, Genetec.Sdk.EntitiesInvalidatedEventArgs e)
        {
            var updatedParkingZonesGuids = e.Entities.Where(info => info.EntityType == EntityType.ParkingZone)
                .Select(info => info.EntityGuid)
                .ToList();
            // Batches that contain no parking zones raise nothing, so mediators see only non-empty
            // GUID lists.
            if (!updatedParkingZonesGuids.Any())
            {
                return;
            }

            m_logger.TraceDebug($"{updatedParkingZonesGuids.Count} parking zones updates received.");
            // If no handler is attached, the null-conditional call raises nothing and the GUIDs
            // are dropped.
            EntityUpdated?.Invoke(this, new ParkingZonesArgs(updatedParkingZonesGuids));
        }


        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_engineService.EntitiesInvalidated -= EngineOnEntitiesInvalidated;
            }
        }
    }
}
