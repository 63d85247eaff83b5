/*
 * Equipment kinds numbered 0 to 2, where HX and BW swap DeviceType's values.
 */
namespace peldavik.windows.dzfp.Common
{
    public enum equipmentType
    {
        NONE,
        HX,
        BW
    }
}
