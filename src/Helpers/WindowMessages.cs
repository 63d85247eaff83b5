/*
 * Window message numbers that ProgramHelper sends.
 */
namespace peldavik.windows.dzfp.Common.Helpers
{
    public static class WindowMessages
    {
        public const int WM_MOUSEMOVE = 0x0200;
    }
}
