/*
 * Whether a sign shows free spaces or occupancy, stored as 0 or 1.
 */
namespace QualaZo.Plugins.DorteVio.Common.Business
{
    public enum DisplayBehavior
    {
        SpacesAvailable = 0,
        OccupiedSpaces = 1,
    }
}
