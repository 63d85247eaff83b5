/*
 * Device kinds with fixed values, where UnKnown is 100, not 2.
 */
namespace peldavik.windows.dzfp.Common
{
    public enum DeviceType
    {
        BW = 0,
        HX = 1,
        UnKnown = 100
    }
}
