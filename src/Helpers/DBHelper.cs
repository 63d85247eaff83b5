/*
 * Locates the tax-disk database file under a software folder and reads the first offline invoicing
 * date from it. FindDBFile asks AppConfigHelper for the folder type and then builds a path in one
 * of two layouts. For HX folders the path is the folder, then the tax number, ".", the machine
 * number, then "\Bin\" and a file name that GetHXDbName picks through a registry lookup. For BW
 * folders it is the folder, the tax number, then skpbh plus a ".dat" or "_V2.dat" suffix.
 * GetFirstOfflineKPRQ feeds the configured tax number and folder through FindDBFile into
 * ModelData.GetOfflineTime, and FindBwDbFileBySkpbh builds the BW path directly from its
 * arguments.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Hxzt;
using Microsoft.Win32;
using peldavik.windows.dzfp.HXDBReader;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public static class DBHelper
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns only the name, not the full path, of the first entry whose name matches
        /// strRegex, in the order GetFileSystemInfos lists them; files and subdirectories are both
        /// candidates, and a blank or missing directory or no match gives null.
        /// </summary>
        private static string FindFile(string strPath, string strRegex)
        {
            // The directory check runs before the Regex is built, so an invalid pattern throws
            // only when the directory exists.
            if (strPath == null || "" == strPath.Trim() || !Directory.Exists(strPath))
            {
                return null;
            }
            DirectoryInfo path = new DirectoryInfo(strPath);
            Regex regex = new Regex(strRegex);
            FileSystemInfo[] fileSystemInfos;
            try
            {
                fileSystemInfos = path.GetFileSystemInfos();
            }
            catch (DirectoryNotFoundException ex)
            {
                // Covers the directory disappearing between the Exists check and the listing;
                // other IO or access errors are not caught here and propagate to the caller.
                logger.Error($"DBHelper findFile failedMessage: {ex.Message}{Environment.NewLine}StackTrace: {ex.StackTrace}{Environment.NewLine}InnerException: {ex.InnerException}");
                return null;
            }

            foreach (FileSystemInfo fileSystemInfo in fileSystemInfos)
            {
                if (regex.IsMatch(fileSystemInfo.Name))
                {
                    return fileSystemInfo.Name;
                }
            }
            return null;
        }



        /// <summary>
        /// 根据skpbh查找bw dat文件路径
        /// </summary>
        /// <param name="softwareFolder"></param>
        /// <param name="nsrsbh"></param>
        /// <param name="skpbh"></param>
        /// <returns></returns>
        public static string FindBwDbFileBySkpbh(string softwareFolder, string nsrsbh, string skpbh)
        {
            string bwDbFilePath = "";


            // The presence of newskkp.exe selects the _V2 name: skpbh 123 under tax number N gives
            // folder\N\123_V2.dat, otherwise folder\N\123.dat.
            if (File.Exists(Path.Combine(softwareFolder, "newskkp.exe")))
            {
                bwDbFilePath = Path.Combine(softwareFolder, nsrsbh, skpbh + "_V2.dat");
            }
            else
            {
                bwDbFilePath = Path.Combine(softwareFolder, nsrsbh, skpbh + ".dat");
            }

            // A missing file gives an empty string rather than null.
            if (File.Exists(bwDbFilePath))
            {
                return bwDbFilePath;
            }

            return "";
        }

        /// <summary>
        /// 查找航信数据库名称，不同航信版本名称不同
        /// skfpdb.db 或 cc3268.dll
        /// </summary>
        /// <returns></returns>
        static string GetHXDbName(string strPath)
        {
            // Reads the Path value of the fwkp.exe App Paths key named by tax code and machine
            // number; skfpdb.db is chosen only if that path's Bin folder holds it, while any
            // exception, missing key or missing file falls back to cc3268.dll, so the result is
            // never null. Only the file name is returned, and FindDBFile joins it to its own
            // folder path.
            try
            {
                var hx = Hxzt.HX.CreateInstance(strPath);
                string taxCode = hx.TaxCode;
                string machineNumber = hx.MachineNumber;
                var keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\fwkp.exe\" + taxCode + "." + machineNumber;
                string keyValue;
                using (var key = Registry.LocalMachine.OpenSubKey(keyPath))
                    keyValue = key?.GetValue("Path")?.ToString();
                if (!string.IsNullOrEmpty(keyValue))
                {
                    // Appends Bin\skfpdb.db with exactly one backslash, whether or not the
                    // registry path already ends in one.
                    keyValue = keyValue.EndsWith(@"\") ? keyValue + @"Bin\skfpdb.db" : keyValue + @"\Bin\skfpdb.db";
                    logger.Info("GetHXDbName path:" + keyValue);
                    if (File.Exists(keyValue))
                    {
                        return "skfpdb.db";
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Info("GetHXDbName:" + ex.Message);
            }
            return "cc3268.dll";
        }

        public static string FindDBFile(string strPath, string strNsrsbh)
        {
            // Any type other than HX and BW stops here with an empty string.
            equipmentType softFolderType = AppConfigHelper.GetInstance().SoftFolderType(strPath);
            if (softFolderType == equipmentType.NONE)
            {
                logger.Info("目录不是航信盘和百旺盘或已损坏，未找到对应的主程序文件");
                return "";
            }

            if (strPath[strPath.Length - 1] != '\\')
            {
                strPath += "\\";
            }

            if (softFolderType == equipmentType.HX)
            {
                // Starts as the tax number and gains "." plus the machine number, e.g. N and 0
                // give "N.0", the name of the per-machine subfolder.
                string strPattern = strNsrsbh;
                try
                {
                    Hxzt.HX hx = Hxzt.HX.CreateInstance(strPath);
                    string machineNumber = hx.MachineNumber;
                    strPattern = strPattern + "." + machineNumber;
                    logger.Info("regPattern:" + strPattern);
                }
                catch (Exception ex)
                {
                    logger.Error($"Message: {ex.Message}{Environment.NewLine}StackTrace: {ex.StackTrace}{Environment.NewLine}InnerException: {ex.InnerException}");
                    // A failure to read the machine number returns null, which differs from the ""
                    // returned when the file is missing.
                    return null;
                }

                if (strPattern != null)
                {
                    // Example: strPath C:\Soft\, tax number N and machine number 0 give
                    // C:\Soft\N.0\Bin\skfpdb.db or C:\Soft\N.0\Bin\cc3268.dll.
                    string hxDbFilePath = strPath + strPattern + "\\Bin\\" + GetHXDbName(strPath);
                    if (File.Exists(hxDbFilePath))
                    {
                        logger.Info(string.Format("HXDbFilePath:{0}", hxDbFilePath));
                        return hxDbFilePath;
                    }

                    logger.Info(string.Format("未找到数据库文件{0}", hxDbFilePath));
                    return "";
                }

                return "";
            }

            if (softFolderType == equipmentType.BW)
            {
                string dbFileName = "";
                try
                {
                    logger.Info("AppConfigHelper.GetInstance().Setting.SoftFolder：" + AppConfigHelper.GetInstance().Setting.SoftFolder);
                    // The BW instance is created from the configured SoftFolder setting, while the
                    // suffix check and the returned path use strPath.
                    BW bw = Hxzt.BW.CreateInstance(AppConfigHelper.GetInstance().Setting.SoftFolder);
                    string skpbh = bw.Skpbh;
                    if (string.IsNullOrWhiteSpace(skpbh))
                    {
                        logger.Info("bw.Skpbh为空");
                        return null;
                    }
                    // IsNewBW2(strPath) picks the suffix, e.g. skpbh 123 gives 123_V2.dat or
                    // 123.dat.
                    dbFileName = skpbh + (ConfigFileHelper.IsNewBW2(strPath) ? "_V2.dat" : ".dat");
                }
                catch (Exception ex)
                {
                    logger.Error($"Message: {ex.Message}{Environment.NewLine}StackTrace: {ex.StackTrace}{Environment.NewLine}InnerException: {ex.InnerException}");
                    return null;
                }

                if (dbFileName != null)
                {
                    // Unlike the HX branch and FindBwDbFileBySkpbh, this path is returned without
                    // checking that the file exists.
                    string bwDbFilePath = strPath + strNsrsbh + "\\" + dbFileName;
                    logger.Info(string.Format("BWDbFilePath:{0}", bwDbFilePath));
                    return bwDbFilePath;
                }

                return "";
            }

            logger.Info("FindDBFile 未知错误");
            return "";
        }

        public static DateTime? GetFirstOfflineKPRQ()
        {
            string nsrsbh = AppConfigHelper.GetInstance().Setting.Nsrsbh;
            string softFolder = AppConfigHelper.GetInstance().Setting.SoftFolder;
            // Only HX folders have an offline time read; every other type gives null.
            if (AppConfigHelper.GetInstance().SoftFolderType(softFolder) != equipmentType.HX)
            {
                return null;
            }

            string dbFilePath = FindDBFile(softFolder, nsrsbh);
            if (dbFilePath == "")
            {
                logger.Info("GetFirstOfflineKPRQ findDBFile failed");
                return null;
            }

            string offlineTime = ModelData.GetOfflineTime(dbFilePath);
            if (offlineTime == "")
            {
                return null;
            }

            // Convert.ToDateTime parses with the current culture and throws on a string it cannot
            // parse.
            return Convert.ToDateTime(offlineTime);
        }
    }
}
