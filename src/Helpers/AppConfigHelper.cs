/*
 * Holds the client's settings in one shared instance, built the first time the class is used. Its
 * constructor loads the saved invoice setting and the remaining-limit warnings from JSON files
 * through ConfigFileHelper. Network, enable and warning settings are read from or written to their
 * own files on every call. The invoice setting and the billing stations stay in properties that
 * the other methods read. ResetInvoiceSetting fits the saved station and tax device to a fetched
 * station list, GetCurrentBillingstation and GetCurrntTaxmech look them up again, GetBaseUrl
 * builds the server address from the network settings, and GetPrinterOffset finds a per-printer
 * offset.
 */
using Hxzt;
using LiteDB;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using peldavik.windows.dzfp.Contract.Models;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public sealed class AppConfigHelper
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These are bare file names; ConfigFileHelper places each one in its config folder under
        /// the user's Documents folder.
        /// </summary>
        private static readonly string SettingFileName = "networksetting.json";

        private static readonly string InvoicesettingJson = "invoiceSetting.json";

        private static readonly string DeviceConfigFile = "deviceConfig.json";

        private static readonly string enableSetting = "enableSetting.json";

        private static readonly string PrinterLTConfig = "printerLtConfig.json";

        private static readonly string RemainLimitWarnJson = "remainLimitWarn.json";

        /// <summary>
        /// Runs only once, from the static Instance initializer. Because Init reads files here, an
        /// exception while reading invoiceSetting.json surfaces as a TypeInitializationException on
        /// first use of the class.
        /// </summary>
        private AppConfigHelper()
        {
            Init();
            MqUri = "USERNAME:PASSWORD@172.16.50.68:5672";
            Exchange = "iuap-direct-exchange";
            // Starts empty, so GetPrinterOffset returns (0,0) for every printer until a caller
            // fills this list.
            PrinterSettings = new List<PrinterSetting>();
        }

        /// <summary>
        /// Static fields are initialized in textual order, so the file-name fields above must stay
        /// before this line; otherwise Init would run while they are still null.
        /// </summary>
        private static readonly AppConfigHelper Instance = new AppConfigHelper();

        public string MqUri { get; set; }

        public string Exchange { get; set; }

        public string Corpid { get; set; }

        public string Protocol { get; set; }

        public string Token { get; set; }

        public string AuthToken { get; set; }

        public Dictionary<string, string> DicDomains { get; set; }

        public string Domain { get; set; }

        public string Port { get; set; }

        public InvoiceSetting Setting { get; set; }
        public List<PrinterSetting> PrinterSettings { get; set; }

        public DeviceConfigMap DeviceInfoMap { get; set; }

        public List<Billingstation> Billingstations { get; set; }

        public string Skpbh { get; set; }

        public string Ymbb { get; set; }

        public string DKTJDomain { get; set; }

        public Dictionary<string, string> NetAddr { get; set; }

        public Dictionary<string, string> ConfigFile { get; set; }

        public IList<InvoiceSetting> AllSettings { get; set; }

        public bool IsSPBMChecked;

        public List<RemainLimitWarnInfo> RemainLimitWarn { get; set; }

        public static AppConfigHelper GetInstance() { return Instance; }

        private void Init()
        {
            // ReadConfig returns null when the file does not exist, so a first run starts from a
            // fresh setting with only bZDYT switched on.
            this.Setting = ConfigFileHelper.ReadConfig<InvoiceSetting>(InvoicesettingJson);
            if (Setting == null)
            {
                Setting = new InvoiceSetting
                {
                    bZDYT = true
                };
            }
            // Called for its side effect of loading RemainLimitWarn; the returned list is
            // discarded here.
            GetFPRemainLimitWarnInfo();
        }

        /// <summary>
        /// Reads the file again on every call without caching, so each call sees the current file,
        /// and a missing file yields Settings.Default().
        /// </summary>
        public Settings GetSettings()
        {
            var settings = ConfigFileHelper.ReadConfig<Settings>(SettingFileName);
            if (settings != null) return settings;
            return Settings.Default();
        }

        public void SaveSettings(Settings settings)
        {
            // When NeedSave reports false, nothing is written and the existing file stays as it
            // was.
            if (!settings.NeedSave()) return;
            ConfigFileHelper.SaveConfig(SettingFileName, settings);
        }

        public void SaveFPRemainLimitWarnInfo(List<RemainLimitWarnInfo> settings)
        {
            // Locks on the shared instance, so concurrent calls to this method write the file one
            // at a time.
            lock (this)
            {
                ConfigFileHelper.SaveConfig(RemainLimitWarnJson, settings);
            }
        }

        public List<RemainLimitWarnInfo> GetFPRemainLimitWarnInfo()
        {
            RemainLimitWarn = new List<RemainLimitWarnInfo>();
            var settings = ConfigFileHelper.ReadConfig<List<RemainLimitWarnInfo>>(RemainLimitWarnJson);
            // The empty list from the line above is replaced, so RemainLimitWarn becomes null when
            // remainLimitWarn.json does not exist.
            RemainLimitWarn = settings;
            return settings;
        }

        public EnableSettings GetEnableSettings()
        {
            var settings = ConfigFileHelper.ReadConfig<EnableSettings>(enableSetting);
            if (settings != null)
            {
                // Blank values are filled in: KillBw defaults to "Y" and EnableSetVolume defaults
                // to "N".
                if(string.IsNullOrEmpty(settings.KillBw))
                {
                    settings.KillBw = "Y";
                }
                
                if(string.IsNullOrEmpty(settings.EnableSetVolume))
                {
                    settings.EnableSetVolume = "N";
                }
                
                // Writes the result back so that the filled-in defaults persist in the file.
                ConfigFileHelper.SaveConfig(enableSetting, settings);
                
                return settings;
            }
            // With no file, the defaults are written and a second, separate Default() instance is
            // returned.
            ConfigFileHelper.SaveConfig(enableSetting, EnableSettings.Default());
            return EnableSettings.Default();
        }

        /// <summary>
        /// 如果当前保存的信息在平台中没有查到，则重置相应信息
        /// </summary>
        /// <param name="billingstations"></param>
        public void ResetInvoiceSetting(List<Billingstation> billingstations)
        {
            // A null list leaves Setting untouched, while an empty list falls through to the else
            // branch and clears the four fields.
            if (billingstations == null)
                return;
            // Keeps the saved station if the list still has it, otherwise takes the first one.
            // Example: the saved code is "B9" and the list holds B1 and B2, so B1's name, code and
            // Nsrsbh are copied in.
            var station = billingstations.FirstOrDefault(p => p.Stationcode == Setting.BillstationCode);
            if (station == null && billingstations.Count != 0)
                station = billingstations[0];
            if (station != null)
            {
                Setting.BillstationName = station.Name;
                Setting.BillstationCode = station.Stationcode;
                Setting.Nsrsbh = station.Nsrsbh;
                // The tax device follows the same rule inside the chosen station: keep the saved
                // code if it exists, otherwise take the first device, and use empty when the
                // station has no devices.
                var taxmech = station.Taxmeches.FirstOrDefault(p => p.Mechcode == Setting.EquipmentCode);
                if (taxmech == null && station.Taxmeches.Count != 0)
                    taxmech = station.Taxmeches[0];
                Setting.EquipmentCode = taxmech != null ? taxmech.Mechcode : string.Empty;
            }
            else
            {
                Setting.BillstationName = string.Empty;
                Setting.BillstationCode = string.Empty;
                Setting.Nsrsbh = string.Empty;
                Setting.EquipmentCode = string.Empty;
            }
        }

        /// <summary>
        /// 判断机器路径是什么类型
        /// </summary>
        /// <param name="softFolder"></param>
        /// <returns></returns>
        public equipmentType SoftFolderType(string softFolder)
        {
            if (string.IsNullOrEmpty(softFolder))
            {
                return equipmentType.NONE;
            }
            var skkp = softFolder + "\\kp.exe";
            var bw2skkp = softFolder + "\\newskkp.exe";
            var bwskkp = softFolder + "\\skp.exe";
            var hx = softFolder + "\\MainExecute.exe";
            // The three BW executables are checked before MainExecute.exe, so a folder that
            // contains both kinds is reported as BW.
            if (File.Exists(skkp) || File.Exists(bw2skkp) || File.Exists(bwskkp))
            {
                return equipmentType.BW;
            }
            else if (File.Exists(hx))
            {
                return equipmentType.HX;
            }
            else
            {
                return equipmentType.NONE;
            }
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="invoiceSetting"></param>
        public void SaveSettings(InvoiceSetting invoiceSetting)
        {
            // This overload always validates before saving.
            SaveSettings(invoiceSetting, true);
        }

        /// <summary>
        /// 保存配置信息
        /// </summary>
        /// <param name="invoiceSetting"></param>
        /// <param name="isCheckValid"></param>
        public void SaveSettings(InvoiceSetting invoiceSetting, bool isCheckValid)
        {
            if (isCheckValid)
            {
                // When CheckValid returns a message, it is shown as a popup and the method
                // returns, leaving both Setting and the file unchanged.
                var msg = invoiceSetting.CheckValid();
                if (!string.IsNullOrEmpty(msg))
                {
                    NoticeEventClass.ShowPopMsg("提示", msg);
                    return;
                }
            }
            // The in-memory copy carries only the fields listed here; any other property keeps the
            // default value of a new InvoiceSetting.
            Setting = new InvoiceSetting
            {
                BillstationCode = invoiceSetting.BillstationCode,
                BillstationName = invoiceSetting.BillstationName,
                EquipmentCode = invoiceSetting.EquipmentCode,
                InputFolder = invoiceSetting.InputFolder,
                Nsrsbh = invoiceSetting.Nsrsbh,
                OutputFolder = invoiceSetting.OutputFolder,
                PaperInputFolder = invoiceSetting.PaperInputFolder,
                PaperOutputFolder = invoiceSetting.PaperOutputFolder,
                SoftFolder = invoiceSetting.SoftFolder,
                SoftFoldersHis = invoiceSetting.SoftFoldersHis,
                DifferentInputFolder = invoiceSetting.DifferentInputFolder,
                DifferentOutputFolder = invoiceSetting.DifferentOutputFolder,
                Skpbh = invoiceSetting.Skpbh,
                CaPassword = invoiceSetting.CaPassword,
                password = invoiceSetting.password,
                ServicePath = invoiceSetting.ServicePath,
                Czy = invoiceSetting.Czy,
                bZDYT = invoiceSetting.bZDYT,
                PrinterName = invoiceSetting.PrinterName,
                PrinterNameZP = invoiceSetting.PrinterNameZP,
                PrinterNameJP = invoiceSetting.PrinterNameJP,
                PrinterNameJDC = invoiceSetting.PrinterNameJDC,
                bPrint = invoiceSetting.bPrint,
                bVertical = invoiceSetting.bVertical,
                LMargin = invoiceSetting.LMargin,
                TMargin = invoiceSetting.TMargin,
                LMarginZP = invoiceSetting.LMarginZP,
                TMarginZP = invoiceSetting.TMarginZP,
                LMarginJDC = invoiceSetting.LMarginJDC,
                TMarginJDC = invoiceSetting.TMarginJDC,
                bRZ = invoiceSetting.bRZ,
                ptVolumeInfo = invoiceSetting.ptVolumeInfo,
                jpVolumeInfo = invoiceSetting.jpVolumeInfo
            };
            logger.Info("SaveSettings Setting.SoftFolder:" + this.Setting.SoftFolder);
            // The file receives the argument itself rather than the copy, so every serialized
            // property is saved and Init reloads all of them on the next start.
            ConfigFileHelper.SaveConfig(InvoicesettingJson, invoiceSetting);
        }

        public Taxmech GetCurrntTaxmech()
        {
            var station = GetCurrentBillingstation();
            if (station == null) return null;
            // Returns null when there is no current station or when no device matches
            // Setting.EquipmentCode.
            return station.Taxmeches.FirstOrDefault(p => p.Mechcode == AppConfigHelper.GetInstance().Setting.EquipmentCode);
        }

        public Billingstation GetCurrentBillingstation()
        {
            if (Setting == null)
                return null;
            if (Billingstations == null || Billingstations.Count == 0)
                return null;
            // Returns null when Setting is null, when no stations are loaded, or when no station
            // code matches.
            return Billingstations.FirstOrDefault(p => p.Stationcode == Setting.BillstationCode);
        }
        /// <summary>
        /// 获取base url
        /// </summary>
        /// <param name="strDomain"></param>
        /// <param name="strPort"></param>
        /// <returns></returns>
        public string GetBaseUrl(string strDomain = null, string strPort = null)
        {
            // Empty arguments fall back to the network settings, and each fallback reads the
            // settings file again.
            if (string.IsNullOrEmpty(strPort)) strPort = AppConfigHelper.GetInstance().GetSettings().Port;
            if (string.IsNullOrEmpty(strDomain)) strDomain = AppConfigHelper.GetInstance().GetSettings().IpAddress;
            if (strDomain.EndsWith("/", StringComparison.Ordinal))
            {
                strDomain = strDomain.Substring(0, strDomain.Length - 1);
            }
            var domainAndPort = strDomain + ":" + strPort;
            // A domain that already carries a scheme is used as given, followed by the port.
            if (strDomain.StartsWith("https://", StringComparison.Ordinal) || strDomain.StartsWith("http://", StringComparison.Ordinal))
            {
                return domainAndPort;
            }
            else
            {
                if (strDomain.Equals("invoice-cloud.example"))
                {
                    return "https://" + strDomain;
                }
                else
                {
                    return "http://" + domainAndPort;
                }
            }
        }
        /// <summary>
        /// 获取打印机偏移量
        /// </summary>
        /// <param name="strPrinter"></param>
        /// <returns></returns>
        public Point GetPrinterOffset(string strPrinter)
        {
            Point point = new Point(0, 0);
            // Longer names are tried first so the most specific setting wins. Example: for "HP
            // LaserJet Pro M404", a setting "LaserJet Pro" is tried before "HP".
            foreach(var setting in this.PrinterSettings.OrderByDescending(u=>u.Name.Length))
            {
                logger.Info("PrinterSettings:" + setting.Name +",strPrinter: "+ strPrinter);
                // An empty printer name stops the loop at once and yields (0,0).
                if( string.IsNullOrEmpty(strPrinter))
                {
                    break;
                }
                // Empty names have length 0 and sort last, so this break is reached only after
                // every non-empty name has been tried.
                if( string.IsNullOrEmpty(setting.Name))
                {
                    break;
                }
                // The match is a case-insensitive substring test of the setting name within the
                // printer name.
                if(strPrinter.ToUpper().IndexOf(setting.Name.ToUpper()) > -1)
                {
                    point.X = setting.Left;
                    point.Y = setting.Top;
                    logger.Info("setting.Top:" + setting.Top.ToString() + ",setting.Left"+ setting.Left.ToString());
                    break;
                }
            }
            return point;
        }
    }
}
