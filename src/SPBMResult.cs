/*
 * Outcome codes numbered 0 to 5 in declaration order, with OK as zero.
 */
namespace peldavik.windows.dzfp.Common
{
    public enum SPBMResult
    {
        OK,
        BWFalse,
        HXFasle,
        HXUpdate,
        NullDeviceType,
        ReInstall,
    }
}
