/*
 * Settings for one sign: identity, port and address, linked zone, display mode, a full threshold
 * read in the unit given by FullThresholdUnit, status, and weekly schedule entries.
 */
using System;
using System.Collections.Generic;

namespace QualaZo.Plugins.DorteVio.Common.Business
{
    public class PanelConfig
    {
        public PanelConfig()
        {
            // On a new object the schedule list starts empty, not null.
            PanelTimerSettings = new List<PanelTimerSettings>();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public ushort ComPort { get; set; }

        public ushort Address { get; set; }

        public DisplayBehavior DisplayBehavior { get; set; }

        public Guid ParkingZoneId { get; set; }

        public ushort FullThreshold { get; set; }

        public FullThresholdUnit FullThresholdUnit { get; set; }

        public PanelStatus PanelStatus { get; set; }

        public IList<PanelTimerSettings> PanelTimerSettings { get; set; }
    }
}
