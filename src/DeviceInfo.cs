/*
 * Describes the tax device whose software lies in a folder: its kind from the folder's programs,
 * its identifiers from the Hxzt library, and the taxpayer ID from the saved invoice setting.
 */
using System;
using Hxzt;
using peldavik.windows.dzfp.Common.Helpers;

namespace peldavik.windows.dzfp.Common
{
    public static class DeviceInfo
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// An empty dir means the saved Setting.SoftFolder.
        /// </summary>
        public static DeviceInfoData GetDeviceInfo(string dir)
        {
            var config = AppConfigHelper.GetInstance();
            if (string.IsNullOrEmpty(dir))
            {
                dir = config.Setting.SoftFolder;
            }
            var info = new DeviceInfoData { Type = DeviceType.UnKnown, Directory = dir, NSRSBH = config.Setting.Nsrsbh };
            try
            {
                switch (config.SoftFolderType(dir))
                {
                    case equipmentType.HX:
                        info.Type = DeviceType.HX;
                        info.HXMachineNumber = HX.CreateInstance(dir).MachineNumber;
                        info.bOK = true;
                        break;
                    case equipmentType.BW:
                        info.Type = DeviceType.BW;
                        info.SKPBH = BW.CreateInstance(dir).Skpbh;
                        info.bOK = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Error("GetDeviceInfo: " + ex.Message);
            }
            return info;
        }
    }
}
