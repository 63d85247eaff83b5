/*
 * Three operating modes, numbered 0 to 2 by declaration order.
 */
namespace peldavik.windows.dzfp.Common
{
    public enum Mode
    {
        NORMAL,
        OFFLINE_LIMIT,
        INTERVAL_KP,
    }
}
