/*
 * One weekly schedule entry: whether it applies, the weekday, and start and end times held as
 * separate hour and minute values.
 */
using System;

namespace QualaZo.Plugins.DorteVio.Common.Business
{
    public sealed class PanelTimerSettings
    {
        public bool IsActive { get; set; }
        
        public DayOfWeek DayOfWeek { get; set; }
        
        public ushort FromHours { get; set; }

        public ushort FromMinutes { get; set; }

        public ushort ToHours { get; set; }

        public ushort ToMinutes { get; set; }
    }
}
