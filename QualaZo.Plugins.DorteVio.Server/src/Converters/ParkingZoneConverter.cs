/*
 * Maps a Genetec ParkingZone to a ParkingZoneInfo. Identity and name are copied, and capacity,
 * vehicle count and occupancy percentage are read from the zone's Occupancy.
 */
using Genetec.Sdk.Entities;
using Light.GuardClauses;
using QualaZo.Plugins.DorteVio.Server.Business;

namespace QualaZo.Plugins.DorteVio.Server.Converters
{
    /// <summary>
    ///     Converts <see cref="ParkingZone"/> to <see cref="ParkingZoneInfo"/>.
    /// </summary>
    public sealed class ParkingZoneConverter : IConverter<ParkingZone, ParkingZoneInfo>
    {
        public ParkingZoneInfo From(ParkingZone source)
        {
            // Throws for a null zone before any Occupancy access.
            source.MustNotBeNull();

            return new ParkingZoneInfo
            {
                Id = source.Guid,
                Name = source.Name,
                Capacity = source.Occupancy.Capacity,
                UsedSpaces = source.Occupancy.Vehicles,
                OccupancyPercentage = source.Occupancy.OccupancyPercentage
            };
        }
    }
}
