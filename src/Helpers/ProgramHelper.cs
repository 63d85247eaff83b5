/*
 * Restarts the application elevated and passes its state to the new process as one JSON
 * command-line argument. It also refreshes the taskbar notification area by sweeping simulated
 * mouse moves across it. Args is the shape of that JSON: CreateInstance fills it from the static
 * IsVisiable, IsActive and ws fields plus its parameters, and GetPublishedVersion reads Version
 * back when started that way. The two refresh methods find the tray toolbar or the overflow
 * toolbar by window class and send WM_MOUSEMOVE across it.
 */
using System;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.Windows;
using Newtonsoft.Json;
using NLog;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public class ProgramHelper
    {
        /// <summary>
        /// The JsonProperty names, including IsVisiable and ws as spelled, must match between the
        /// process that serializes the struct and the one that reads cmdArgs[1].
        /// </summary>
        public struct Args
        {
            [JsonProperty("Version")]
            public string Version
            {
                get;
                set;
            }

            [JsonProperty("Restart")]
            public bool Restart
            {
                get;
                set;
            }

            [JsonProperty("IsVisiable")]
            public bool IsVisiable { get; set; }

            [JsonProperty("IsActive")]
            public bool IsActive { get; set; }

            [JsonProperty("ws")]
            public WindowState ws { get; set; }

            [JsonProperty("Fpqqlsh")]
            public string Fpqqlsh { get; set; }
        }

        public static event PropertyChangedEventHandler PropertyChanged;
        private static readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// 刷新托盘状态
        /// </summary>
        public static void RefreshTrayIcon()
        {
            var handler = TrayToolbarWindow32();

            IntPtr processPtr = IntPtr.Zero; //进程id
            Win32API.GetWindowThreadProcessId(handler, ref processPtr);

            //根据进程Id打开进程
            const int PROCESS_VM_READ = 0x0010;
            const int PROCESS_VM_WRITE = 0x0020;
            const int PROCESS_VM_OPERATION = 0x0008;

            var currentProcessPtr = Win32API.OpenProcess(PROCESS_VM_OPERATION | PROCESS_VM_READ | PROCESS_VM_WRITE, IntPtr.Zero, processPtr);
            // Commits one 4096-byte read-write page (MEM_COMMIT | MEM_RESERVE, PAGE_READWRITE) in
            // the toolbar's owning process; the finally block releases it with MEM_RELEASE and
            // closes the handle even if the sweep throws.
            var shellPtr = Win32API.VirtualAllocEx(currentProcessPtr, 0, 4096, 0x00001000 | 0x00002000, 0x04);
            try
            {
                Rect rect;
                Win32API.GetWindowRect(handler, out rect);
                var width = rect.Right - rect.Left;
                var height = rect.Bottom - rect.Top;

                // One message per x from 1 to width-1 along the middle row, e.g. a 200×40 toolbar
                // gets 199 messages at y=20.
                for (var i = 1; i < width; i++)
                {
                    Win32API.SendMessage(handler, WindowMessages.WM_MOUSEMOVE, 0, MakeLParam(i, height / 2));
                }
            }
            finally
            {
                Win32API.VirtualFreeEx(currentProcessPtr, shellPtr, 0, 0x8000);
                Win32API.CloseHandle(currentProcessPtr);
            }
        }

        public static void RefreshNotifyIcon()
        {
            var handler = NotifyIconOverflowWindow();

            IntPtr processPtr = IntPtr.Zero; //进程id
            Win32API.GetWindowThreadProcessId(handler, ref processPtr);

            //根据进程Id打开进程
            const int PROCESS_VM_READ = 0x0010;
            const int PROCESS_VM_WRITE = 0x0020;
            const int PROCESS_VM_OPERATION = 0x0008;

            var currentProcessPtr = Win32API.OpenProcess(PROCESS_VM_OPERATION | PROCESS_VM_READ | PROCESS_VM_WRITE, IntPtr.Zero, processPtr);
            var shellPtr = Win32API.VirtualAllocEx(currentProcessPtr, 0, 4096, 0x00001000 | 0x00002000, 0x04);
            try
            {
                Rect rect;
                Win32API.GetWindowRect(handler, out rect);
                var width = rect.Right - rect.Left;
                var height = rect.Bottom - rect.Top;

                for (var i = 1; i < width; i++)
                {
                    // The overflow panel has several rows, so every fourth y is swept too: a
                    // 100×60 window gets 99×15 = 1485 messages.
                    for (var j = 0; j < height; j += 4)
                    {
                        Win32API.SendMessage(handler, WindowMessages.WM_MOUSEMOVE, 0, MakeLParam(i, j));
                    }
                }
            }
            finally
            {
                Win32API.VirtualFreeEx(currentProcessPtr, shellPtr, 0, 0x8000);
                Win32API.CloseHandle(currentProcessPtr);
            }
        }

        /// <summary>
        /// Follows the class chain Shell_TrayWnd, TrayNotifyWnd, SysPager, ToolbarWindow32, taking
        /// the first match at each level.
        /// </summary>
        private static IntPtr TrayToolbarWindow32()
        {
            return Win32API.FindWindowEx(
                Win32API.FindWindowEx(
                    Win32API.FindWindowEx(
                        Win32API.FindWindow("Shell_TrayWnd", null), IntPtr.Zero,
                        "TrayNotifyWnd", null), IntPtr.Zero,
                    "SysPager", null), IntPtr.Zero,
                "ToolbarWindow32", null);
        }


        private static IntPtr NotifyIconOverflowWindow()
        {
            var className = "NotifyIconOverflowWindow";

            return Win32API.FindWindowEx(Win32API.FindWindow(className, null), IntPtr.Zero, "ToolbarWindow32", null);
        }

        /// <summary>
        /// Packs x into the low 16 bits and y into the high 16 bits as WM_MOUSEMOVE expects, e.g.
        /// (5, 20) gives 0x00140005.
        /// </summary>
        private static IntPtr MakeLParam(int LoWord, int HiWord)
        {
            return (IntPtr)((HiWord << 16) | (LoWord & 0xffff));
        }

        /// <summary>
        /// 批发站点升级用的方法
        /// </summary>
        /// <returns></returns>
        public static Version GetPublishedVersion()
        {
            // Version sources in order: the Version in the JSON first argument after a restart,
            // then the assembly version when not network-deployed, then the deployment's current
            // version. Any first argument must be Args JSON with a parseable Version, or
            // deserialization or new Version throws.
            var cmdArgs = Environment.GetCommandLineArgs();
            if (cmdArgs.Length > 1)
            {
                var json = JsonConvert.DeserializeObject<Args>(cmdArgs[1]);
                return new Version(json.Version);
            }

            if (!ApplicationDeployment.IsNetworkDeployed)
            {
                return Application.ResourceAssembly.GetName().Version;
            }
            return ApplicationDeployment.CurrentDeployment.CurrentVersion;

        }

        /// <summary>
        /// CreateInstance copies these three fields into the restart arguments, so they must be set
        /// before it is called.
        /// </summary>
        public static bool IsVisiable = true;        

        public static WindowState ws;

        public static bool IsActive;

        /// <summary>
        /// 重启程序/启动新进程
        /// </summary>
        /// <param name="restart"></param>
        /// <param name="Fpqqlsh"></param>
        public static void CreateInstance(bool restart = true, string Fpqqlsh = "")
        {
            logger.Info("重新启动，当前进程：" + Process.GetCurrentProcess().Id);
            ProcessStartInfo startInfo = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName);
            Args json = new Args();
            // Carries forward the fields of this process's own JSON argument, which the lines
            // below then overwrite.
            var cmdArgs = Environment.GetCommandLineArgs();
            if (cmdArgs.Length > 1)
            {
                json = JsonConvert.DeserializeObject<Args>(cmdArgs[1]);
            }

            if (ApplicationDeployment.IsNetworkDeployed)
            {
                json.Version = ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }

            // The fallback keeps GetPublishedVersion in the new process from failing on a null
            // Version.
            if(json.Version == null)
            {
                json.Version = "1.0.0.0";
            }

            json.Fpqqlsh = Fpqqlsh;
            json.Restart = restart;
            json.IsVisiable = IsVisiable;
            json.IsActive = IsActive;
            json.ws = ws;

            var args = JsonConvert.SerializeObject(json);
            //添加转义符
            args = args.Replace("\\", "\\\\").Replace("\"", "\\\"");

            startInfo.Arguments = args;
            startInfo.UseShellExecute = true;
            // Windows versions whose major number is above 5 start the copy with the runas verb,
            // which asks for elevation; a verb needs UseShellExecute set to true.
            if (Environment.OSVersion.Version.Major > 5)
            {
                startInfo.Verb = "runas";
            }

            // Only starts the new process; the current one keeps running until the caller ends it.
            Process.Start(startInfo);
        }
    }
}
