/*
 * Whether a full threshold is a percentage or a count.
 */
namespace QualaZo.Plugins.DorteVio.Common.Business
{
    public enum FullThresholdUnit
    {
        Percentage = 0,
        Count = 1,
    }
}
