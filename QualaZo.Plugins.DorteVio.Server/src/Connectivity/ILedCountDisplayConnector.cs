/*
 * The send operations a panel needs: a zone's count or full state, or the scheduled open or closed
 * state.
 */
using QualaZo.Plugins.DorteVio.Common.Business;
using QualaZo.Plugins.DorteVio.Server.Business;

namespace QualaZo.Plugins.DorteVio.Server.Connectivity
{
    public interface ILedCountDisplayConnector
    {
        void SendParkingZoneInfo(ParkingZoneInfo parkingZoneInfo, PanelConfig panelConfig);
        void SendClosed(PanelConfig panelConfig);
        void SendOpen(PanelConfig panelConfig);
    }
}
