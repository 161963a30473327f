/*
 * Sign status values Open, Closed and CustomTimer, stored as 0, 1 and 2.
 */
namespace QualaZo.Plugins.DorteVio.Common.Business
{
    public enum PanelStatus
    {
        Open = 0,
        Closed = 1,
        CustomTimer = 2,
    }
}
