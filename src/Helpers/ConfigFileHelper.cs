/*
 * Reads and writes JSON settings files, using a default Newtonsoft JsonSerializer, in a config
 * folder under the user's Documents folder. On an install where that folder does not yet exist, it
 * copies the newest earlier copy of each known settings file into it. AppConfigHelper goes through
 * ReadConfig and SaveConfig for all of its files. InitConfig does nothing once the folder exists,
 * so it must run before SaveConfig first creates the folder.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace peldavik.windows.dzfp.Common.Helpers
{
    /// <summary>
    /// 配置文件读写帮助类
    /// </summary>
    public class ConfigFileHelper
    {
        /// <summary>
        /// Creates the folder on demand. The StreamWriter replaces the whole file, so the saved
        /// data is exactly the serialized object.
        /// </summary>
        public static void SaveConfig<T>(string fileName, T data)
        {
            var configFolder = ConfigFolder();
            if (!Directory.Exists(configFolder)) { Directory.CreateDirectory(configFolder); }
            var serializer = new JsonSerializer();

            using (var sw = new StreamWriter(FileName(configFolder, fileName)))
            using (JsonWriter writer = new JsonTextWriter(sw))
                serializer.Serialize(writer, data);
        }

        /// <summary>
        /// Builds the full path from the Documents folder on its own, so the result does not depend
        /// on the configFolder argument.
        /// </summary>
        public static string FileName(string configFolder, string fileName) { return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\YYEinvoiceClientV2\\config\\" + fileName; }

        public static string ConfigFolder() { return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\YYEinvoiceClientV2\\config\\"; }

        /// <summary>
        /// A missing file returns default(T), which is null for classes and lists. Errors from
        /// opening or parsing an existing file propagate to the caller.
        /// </summary>
        public static T ReadConfig<T>(string fileName)
        {
            var fn = FileName(ConfigFolder(), fileName);
            if (File.Exists(fn))
            {
                var serializer = new JsonSerializer();
                using (var sr = new StreamReader(fn))
                using (JsonReader reader = new JsonTextReader(sr))
                {
                    return serializer.Deserialize<T>(reader);
                };
            }
            return default(T);
        }


        // 安装包没有配置文件时使用
        public static void InitConfig()
        {
            var configFolder = ConfigFolder();
            if (!Directory.Exists(configFolder))
            {
                Directory.CreateDirectory(configFolder);
            }
            else
            {
                // An existing folder means the migration is already done or not needed, so it runs
                // at most once per folder.
                return;
            }
            // The search root is the older per-user config folder, or else the Apps\2.0 folder
            // under local application data; when neither exists, nothing is copied.
            string localfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\YYEinvoiceClientV2\\config\\";
            if (!Directory.Exists(localfolder))
            {
                localfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Apps\\2.0\\";
                if (!Directory.Exists(localfolder))
                    return;
            }
            var invoiceSettingList = new List<FileInfo>();
            var networksettingList = new List<FileInfo>();
            var userinfoList = new List<FileInfo>();
            var clientdbList = new List<FileInfo>();
            var enableSettingList = new List<FileInfo>();
            var remainLimitWarnList = new List<FileInfo>();

            GetAll(new DirectoryInfo(localfolder), invoiceSettingList, networksettingList, userinfoList, clientdbList, enableSettingList,remainLimitWarnList);
            // Picks the file with the newest creation time, and on a tie the first one found by
            // GetAll. An empty list yields null without Max ever running, because the predicate is
            // never called.
            var latestV2InvoiceSettingFile = invoiceSettingList.FirstOrDefault(p => p.CreationTime == invoiceSettingList.Max(q => q.CreationTime));
            var latestNetworkSettingFile = networksettingList.FirstOrDefault(p => p.CreationTime == networksettingList.Max(q => q.CreationTime));
            var latestV2UserinfoFile = userinfoList.FirstOrDefault(p => p.CreationTime == userinfoList.Max(q => q.CreationTime));
            var latestClientDbFile = clientdbList.FirstOrDefault(p => p.CreationTime == clientdbList.Max(q => q.CreationTime));
            var latestenableSettingFile = enableSettingList.FirstOrDefault(p => p.CreationTime == enableSettingList.Max(q => q.CreationTime));
            var latestremainLimitWarnFile = remainLimitWarnList.FirstOrDefault(p => p.CreationTime == remainLimitWarnList.Max(q => q.CreationTime));

            if (latestV2InvoiceSettingFile != null)
            {
                // File.Copy is called without overwrite; the target folder was created just above,
                // so none of these targets exist yet.
                File.Copy(latestV2InvoiceSettingFile.FullName, configFolder + "invoiceSetting.json");
            }
            if (latestNetworkSettingFile != null)
            {
                File.Copy(latestNetworkSettingFile.FullName, configFolder + "networksetting.json");
            }
            if (latestV2UserinfoFile != null)
            {
                File.Copy(latestV2UserinfoFile.FullName, configFolder + "userinfo.json");
            }
            if (latestClientDbFile != null)
            {
                File.Copy(latestClientDbFile.FullName, configFolder + "clientdb.dll");
            }
            if (latestenableSettingFile != null)
            {
                File.Copy(latestenableSettingFile.FullName, configFolder + "enableSetting.json");
            }
            if (latestremainLimitWarnFile != null)
            {
                File.Copy(latestremainLimitWarnFile.FullName, configFolder + "remainLimitWarn.json");
            }
        }

        private static void GetAll(DirectoryInfo dir, List<FileInfo> invoiceSettingList, List<FileInfo> networksettingList, List<FileInfo> userinfoList, List<FileInfo> clientdbList, List<FileInfo> enableSettingList, List<FileInfo> remainLimitWarnList)
        {
            // Names are compared exactly and case-sensitively. Each folder's files are collected
            // before its subfolders are searched, depth first.
            foreach (FileInfo file in dir.GetFiles())
            {
                if (file.Name == "invoiceSetting.json")
                    invoiceSettingList.Add(file);
                if (file.Name == "networksetting.json")
                    networksettingList.Add(file);
                if (file.Name == "userinfo.json")
                    userinfoList.Add(file);
                if (file.Name == "clientdb.dll")
                    clientdbList.Add(file);
                if (file.Name == "enableSetting.json")
                    enableSettingList.Add(file);
                if (file.Name == "remainLimitWarn.json")
                    remainLimitWarnList.Add(file);
            }

            foreach (DirectoryInfo d in dir.GetDirectories())
            {
                GetAll(d, invoiceSettingList, networksettingList, userinfoList, clientdbList, enableSettingList, remainLimitWarnList);
            }
        }

        /// <summary>
        /// 判断开票软件目录下是否存在 newskkp.exe
        /// </summary>
        /// <param name="bwDir"> 开票软件路径 </param>
        /// <returns></returns>
        public static bool IsNewBW2(string bwDir)
        {
            // True only when newskkp.exe sits directly in the given folder; subfolders are not
            // searched.
            if (File.Exists(Path.Combine(bwDir, "newskkp.exe")))
            {
                return true;
            }
            else
                return false;
        }


    }
}
