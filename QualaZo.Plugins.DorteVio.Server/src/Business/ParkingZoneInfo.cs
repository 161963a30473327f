using System;

namespace QualaZo.Plugins.DorteVio.Server.Business
{
    /// <summary>
    ///     Represents brief parking zone infos.
    /// </summary>
    public sealed class ParkingZoneInfo
    {
        /// <summary>
        ///     Unique identifier <see cref="Guid"/>.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        ///     Display name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///     Capacity of parking zone.
        /// </summary>
        public int Capacity { get; set; }

        /// <summary>
        ///     Used spaces count of parking zone.
        /// </summary>
        public int UsedSpaces { get; set; }

        /// <summary>
        ///     Remaining spaces in parking zone.
        /// </summary>
        public int RemainingSpaces => Capacity - UsedSpaces;

        /// <summary>
        ///     Occupancy percentage of parking zone.
        /// </summary>
        public double OccupancyPercentage { get; set; }
    }
}
