/*
 * Reads a disk number from the device through JSDiskDll.dll once, when the class is first used,
 * and caches it in HXSKPBH. GetHxSKPBH opens the device, issues three commands in order into one
 * shared 256-byte buffer, and builds a decimal number from six bytes of the result. Any failure is
 * logged and leaves an empty string.
 */
using System;
using System.Runtime.InteropServices;
using NLog;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public static class HXHelper
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        [DllImport("JSDiskDll.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int OpenJsp();

        [DllImport("JSDiskDll.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CallCmdQiYe(byte cmdSeq, byte cmdType, byte order, byte otherInfo, byte returnInfo, ushort bufLen, byte[] buf);

        /// <summary>
        /// The static initializer sets this, so the native calls run once per AppDomain on first
        /// use of HXHelper and are not repeated later.
        /// </summary>
        public static string HXSKPBH = GetHxSKPBH();

        private static string GetHxSKPBH() {
            string skpbh;
            try
            {
                byte[] buf = new byte[256];
                if (OpenJsp() <= 0)
                {
                    throw new Exception("没有税盘");
                }

                int iRet = CallCmdQiYe(0x01, 0x01, 0xE3, 0, 20, 0, buf);
                // Each call must return 0 before the next one runs; a nonzero code aborts with the
                // step number in the message.
                if (iRet != 0) { throw new Exception("CallCmdQiYe 1 returns " + iRet); }
                iRet = CallCmdQiYe(0x01, 0x02, 0xE3, 0, 20, 0, buf);
                if (iRet != 0) { throw new Exception("CallCmdQiYe 2 returns " + iRet); }
                iRet = CallCmdQiYe(0x01, 0x03, 0xE3, 0, 20, 0x93, buf);
                if (iRet != 0) { throw new Exception("CallCmdQiYe 3 returns " + iRet); }

                //取设备号
                byte[] temp = new byte[8];
                // Bytes buf[121] down to buf[116] fill the six low bytes of a little-endian 8-byte
                // value with the top two bytes zero, e.g. buf[121]=0x01 and the rest 0 give "1".
                for (int i = 0; i < 6; ++i)
                {
                    temp[i] = buf[121 - i];
                }
                skpbh = BitConverter.ToUInt64(temp, 0).ToString();
            }
            catch (Exception ex)
            {
                logger.Error($"GetHxSKPBH Message: {ex.Message}{Environment.NewLine}StackTrace: {ex.StackTrace}{Environment.NewLine}InnerException: {ex.InnerException}");
                skpbh = string.Empty;
            }

            return skpbh;
        }
    }
}
