/*
 * Checks AppConfigHelper through its shared instance, against the JSON files in its config folder.
 * Tests delete a file first to start from defaults, and then read back what was saved. Since every
 * test uses one instance, Setting, Billingstations and the files carry over from test to test.
 * xUnit runs the tests of one class one after another, so these tests do not overlap each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Xunit;
using peldavik.windows.dzfp.Common.Helpers;
using peldavik.windows.dzfp.Contract.Models;

namespace peldavik.windows.dzfp.Common.Tests
{
    public class AppConfigHelperTests
    {
        private static readonly AppConfigHelper config = AppConfigHelper.GetInstance();

        /// <summary>
        /// With a null folder, FileName resolves a name inside the default config folder, which the
        /// InitConfig test takes as that folder.
        /// </summary>
        private static string ConfigFile(string name) { return ConfigFileHelper.FileName(null, name); }

        [Fact]
        public void NetworkSettingsAreSavedOnlyWhenComplete()
        {
            // Without the file, GetSettings falls back to Settings.Default, whose address is
            // "invoice-cloud.example".
            File.Delete(ConfigFile("networksetting.json"));
            Assert.Equal("invoice-cloud.example", config.GetSettings().IpAddress);

            // An empty Port makes NeedSave false, so no file is created.
            config.SaveSettings(new Settings { IpAddress = "einvoice.local", Port = "" });
            Assert.False(File.Exists(ConfigFile("networksetting.json")));

            config.SaveSettings(new Settings { IpAddress = "einvoice.local", Port = "8080" });
            var saved = config.GetSettings();
            Assert.Equal("einvoice.local", saved.IpAddress);
            Assert.Equal("8080", saved.Port);
        }

        [Fact]
        public void InvalidInvoiceSettingIsShownAndNotSaved()
        {
            string title = null, message = null;
            NoticeEventClass.ShowPopMsg = (t, m) => { title = t; message = m; };
            // The reference is kept so Assert.Same can prove the rejected save left Setting
            // untouched.
            var before = config.Setting;

            // Only BillstationCode is missing, so the message names 开票点 and not 开票软件目录, under the
            // title 提示.
            config.SaveSettings(new InvoiceSetting { Nsrsbh = "914403001234567890", SoftFolder = "soft" });

            Assert.Equal("提示", title);
            Assert.Contains("开票点", message);
            Assert.DoesNotContain("开票软件目录", message);
            Assert.Same(before, config.Setting);
        }

        [Fact]
        public void SavedInvoiceSettingIsLoadedAtStart()
        {
            config.SaveSettings(new InvoiceSetting
            {
                Nsrsbh = "914403001234567890", BillstationCode = "B1", SoftFolder = "soft",
                SoftFoldersHis = new List<string> { "old" }, LMargin = 2.5, bPrint = true
            });
            Assert.Equal("B1", config.Setting.BillstationCode);

            // The private constructor makes a second instance, as a restart would. It must load
            // invoiceSetting.json, including lists, doubles and booleans; bZDYT was never set, so
            // it stays false.
            var restarted = (AppConfigHelper)Activator.CreateInstance(typeof(AppConfigHelper), nonPublic: true);
            Assert.Equal("914403001234567890", restarted.Setting.Nsrsbh);
            Assert.Equal(new[] { "old" }, restarted.Setting.SoftFoldersHis);
            Assert.Equal(2.5, restarted.Setting.LMargin);
            Assert.True(restarted.Setting.bPrint);
            Assert.False(restarted.Setting.bZDYT);
        }

        [Fact]
        public void EnableSettingsFillBlanksAndWriteBack()
        {
            File.Delete(ConfigFile("enableSetting.json"));
            var fresh = config.GetEnableSettings();
            Assert.Equal("Y", fresh.KillBw);
            Assert.Equal("N", fresh.EnableSetVolume);

            // The saved file lacks EnableSetVolume. GetEnableSettings fills it from the default
            // "N" and writes the file back, as the direct ReadConfig checks.
            ConfigFileHelper.SaveConfig("enableSetting.json", new EnableSettings { KillBw = "N" });
            var filled = config.GetEnableSettings();
            Assert.Equal("N", filled.KillBw);
            Assert.Equal("N", ConfigFileHelper.ReadConfig<EnableSettings>("enableSetting.json").EnableSetVolume);
        }

        [Fact]
        public void RemainLimitWarningsRoundTrip()
        {
            File.Delete(ConfigFile("remainLimitWarn.json"));
            // A missing file gives null, not an empty list.
            Assert.Null(config.GetFPRemainLimitWarnInfo());

            config.SaveFPRemainLimitWarnInfo(new List<RemainLimitWarnInfo> { new RemainLimitWarnInfo(), new RemainLimitWarnInfo() });
            Assert.Equal(2, config.GetFPRemainLimitWarnInfo().Count);
            Assert.Equal(2, config.RemainLimitWarn.Count);
        }

        [Fact]
        public void ResetInvoiceSettingFitsTheStationList()
        {
            // B9 is in no station, so ResetInvoiceSetting takes the first station, B1, and copies
            // its Nsrsbh "N1". M2 is kept because B1 has a device M2.
            config.Setting = new InvoiceSetting { BillstationCode = "B9", EquipmentCode = "M2" };
            var stations = new List<Billingstation>
            {
                new Billingstation { Stationcode = "B1", Name = "One", Nsrsbh = "N1", Taxmeches = { new Taxmech { Mechcode = "M1" }, new Taxmech { Mechcode = "M2" } } },
                new Billingstation { Stationcode = "B2", Name = "Two", Nsrsbh = "N2" }
            };
            config.Billingstations = stations;

            config.ResetInvoiceSetting(stations);
            Assert.Equal("B1", config.Setting.BillstationCode);
            Assert.Equal("N1", config.Setting.Nsrsbh);
            Assert.Equal("M2", config.Setting.EquipmentCode);
            Assert.Same(stations[0], config.GetCurrentBillingstation());
            Assert.Equal("M2", config.GetCurrntTaxmech().Mechcode);

            // B2 has no devices, so EquipmentCode becomes "" and there is no current device.
            config.Setting.BillstationCode = "B2";
            config.ResetInvoiceSetting(stations);
            Assert.Equal("", config.Setting.EquipmentCode);
            Assert.Null(config.GetCurrntTaxmech());

            // An empty station list clears BillstationCode to "".
            config.ResetInvoiceSetting(new List<Billingstation>());
            Assert.Equal("", config.Setting.BillstationCode);
            Assert.Null(config.GetCurrentBillingstation());
        }

        [Fact]
        public void SoftFolderTypeTellsBwBeforeHx()
        {
            var dir = TestFolders.NewFolder();
            Assert.Equal(equipmentType.NONE, config.SoftFolderType(dir));
            TestFolders.Touch(dir, "MainExecute.exe");
            Assert.Equal(equipmentType.HX, config.SoftFolderType(dir));
            Assert.False(ConfigFileHelper.IsNewBW2(dir));
            // newskkp.exe makes the folder BW even though MainExecute.exe is also there, and
            // IsNewBW2 turns true.
            TestFolders.Touch(dir, "newskkp.exe");
            Assert.Equal(equipmentType.BW, config.SoftFolderType(dir));
            Assert.True(ConfigFileHelper.IsNewBW2(dir));
            Assert.Equal(equipmentType.NONE, config.SoftFolderType(""));
        }

        [Fact]
        public void BaseUrlFollowsSchemeAndCloudHost()
        {
            // The default port 443 is left out of the URL. "einvoice.local/" loses its slash and
            // gets http plus ":8080". An explicit https scheme is kept, with port 8443 added.
            config.SaveSettings(Settings.Default());
            Assert.Equal("https://invoice-cloud.example", config.GetBaseUrl());
            Assert.Equal("http://einvoice.local:8080", config.GetBaseUrl("einvoice.local/", "8080"));
            Assert.Equal("https://einvoice.local:8443", config.GetBaseUrl("https://einvoice.local", "8443"));
        }

        [Fact]
        public void PrinterOffsetTakesTheLongestMatchingName()
        {
            // Names match the printer name without regard to case, and the longest match wins:
            // "laserjet pro" (12 characters) beats "HP" (2). The empty-named entry is never
            // chosen. X is Left and Y is Top, so the result is (4, 3). No match, or an empty name,
            // gives 0.
            config.PrinterSettings = new List<PrinterSetting>
            {
                new PrinterSetting { Name = "HP", Top = 1, Left = 2 },
                new PrinterSetting { Name = "", Top = 9, Left = 9 },
                new PrinterSetting { Name = "laserjet pro", Top = 3, Left = 4 }
            };
            var point = config.GetPrinterOffset("HP LaserJet Pro M404");
            Assert.Equal(4, point.X);
            Assert.Equal(3, point.Y);
            Assert.Equal(0, config.GetPrinterOffset("Epson").X);
            Assert.Equal(0, config.GetPrinterOffset("").X);
        }

        [Fact]
        public void InitConfigCopiesTheNewestOldSettings()
        {
            var configFolder = Path.GetDirectoryName(ConfigFile("x"));
            // With the config folder gone, InitConfig copies old settings from under
            // LocalApplicationData\Apps\2.0. Of two invoiceSetting.json files it takes the newer,
            // "NEW", and creates no networksetting.json because none existed.
            if (Directory.Exists(configFolder)) Directory.Delete(configFolder, true);
            var apps = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Apps", "2.0");
            var older = TestFolders.Touch(apps, "a", "invoiceSetting.json");
            File.WriteAllText(older, JsonConvert.SerializeObject(new InvoiceSetting { Nsrsbh = "OLD" }));
            File.SetCreationTime(older, DateTime.Now.AddDays(-1));
            File.WriteAllText(TestFolders.Touch(apps, "b", "c", "invoiceSetting.json"), JsonConvert.SerializeObject(new InvoiceSetting { Nsrsbh = "NEW" }));

            ConfigFileHelper.InitConfig();

            Assert.Equal("NEW", ConfigFileHelper.ReadConfig<InvoiceSetting>("invoiceSetting.json").Nsrsbh);
            Assert.False(File.Exists(ConfigFile("networksetting.json")));
            Directory.Delete(apps, true);
        }
    }
}
