/*
 * Stand-in for the platform's SDK, which no registry serves: the entities the plug-in reads, held
 * as plain in-memory objects.
 */
using System;

namespace Genetec.Sdk.Entities
{
    public abstract class Entity
    {
        protected Entity(EntityType entityType)
        {
            EntityType = entityType;
        }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public EntityType EntityType { get; }
    }

    public class Role : Entity
    {
        public Role() : base(EntityType.Role)
        {
        }

        /// <summary>The role's own configuration, as JSON text.</summary>
        public string SpecificConfiguration { get; set; }
    }

    public class ParkingZone : Entity
    {
        public ParkingZone() : base(EntityType.ParkingZone)
        {
        }

        public ParkingZoneOccupancy Occupancy { get; } = new ParkingZoneOccupancy();
    }

    public class ParkingZoneOccupancy
    {
        public int Capacity { get; set; }

        public int Vehicles { get; set; }

        /// <summary>The fraction Vehicles / Capacity, from 0 to 1.</summary>
        public double OccupancyPercentage => Capacity == 0 ? 0 : (double)Vehicles / Capacity;
    }
}
