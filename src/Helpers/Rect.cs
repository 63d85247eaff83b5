/*
 * Sequential layout keeps the four edges in declared order, so native code can fill them.
 */
using System.Runtime.InteropServices;

namespace peldavik.windows.dzfp.Common.Helpers
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
