/*
 * Carries the ids of parking zones whose counts changed, as event data.
 */
using System;
using System.Collections.Generic;

namespace QualaZo.Plugins.DorteVio.Server.Args
{
    /// <summary>
    ///     Event of parking zone count stats.
    /// </summary>
    public sealed class ParkingZonesArgs : EventArgs
    {
        /// <summary>
        ///     Instantiates a new instance of <see cref="ParkingZonesArgs"/>.
        /// </summary>
        /// <param name="modifiedZonesIds">
        ///     List of any parking zones that changed.
        /// </param>
        public ParkingZonesArgs(IList<Guid> modifiedZonesIds)
        {
            ModifiedZonesIds = modifiedZonesIds;
        }

        /// <summary>
        ///     List of any parking zones that changed.
        /// </summary>
        public IList<Guid> ModifiedZonesIds { get; }
    }
}
