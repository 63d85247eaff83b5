/*
 * The user32 and kernel32 functions that ProgramHelper calls, in the argument forms it uses.
 * They are Windows APIs and run only there.
 */
using System;
using System.Runtime.InteropServices;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public static class Win32API
    {
        /// <summary>
        /// CharSet.Auto marshals the two strings as Unicode on current Windows, so the wide form of
        /// the function is called.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// Returns the thread ID of the window's creator. The process ID is written through
        /// lpdwProcessId, which is typed here as IntPtr.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowThreadProcessId(IntPtr hWnd, ref IntPtr lpdwProcessId);

        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(int dwDesiredAccess, IntPtr bInheritHandle, IntPtr dwProcessId);

        /// <summary>
        /// Allocates dwSize bytes inside the process behind hProcess. The result is an address in
        /// that process, not in this one.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr VirtualAllocEx(IntPtr hProcess, int lpAddress, int dwSize, int flAllocationType, int flProtect);

        /// <summary>
        /// Releases memory that VirtualAllocEx allocated, in the same process handle.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool VirtualFreeEx(IntPtr hProcess, IntPtr lpAddress, int dwSize, int dwFreeType);

        /// <summary>
        /// On success, lpRect holds the window's bounds in screen coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out Rect lpRect);

        /// <summary>
        /// Sends msg and blocks until the target window's procedure has handled it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        /// <summary>
        /// Releases a handle, such as one from OpenProcess.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);
    }
}
