// Drives the library once: settings, billing station, base URL, tax databases, area names, zip, JWT and XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Mono.Data.Sqlite;
using peldavik.windows.dzfp.Common;
using peldavik.windows.dzfp.Common.Helpers;
using peldavik.windows.dzfp.Contract.Models;

static class Program
{
    /// <summary>
    /// Creates any missing parent folders, writes an empty file and returns the same path, so one
    /// call both places a marker file and keeps its name.
    /// </summary>
    static string Touch(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, "");
        return path;
    }

    static void Main()
    {
        const string nsrsbh = "914403001234567890";
        // The "N" format gives 32 hex digits without hyphens, so each run gets its own folder; the
        // last line deletes the whole tree.
        var work = Path.Combine(Path.GetTempPath(), "dzfp-example-" + Guid.NewGuid().ToString("N"));
        // Popups go to the console, so the rejected save at the first SaveSettings(InvoiceSetting)
        // prints its message instead of opening a window.
        NoticeEventClass.ShowPopMsg = (title, msg) => Console.WriteLine("popup: " + title + " " + msg);
        var config = AppConfigHelper.GetInstance();

        // Both fields are non-empty, so NeedSave holds and the settings are written to
        // networksetting.json.
        config.SaveSettings(new Settings { IpAddress = "einvoice.local", Port = "8080" });
        var network = config.GetSettings();
        Console.WriteLine("network: " + network.IpAddress + ":" + network.Port);
        Console.WriteLine("base url: " + config.GetBaseUrl());

        var hx = Path.Combine(work, "hx");
        Touch(Path.Combine(hx, "MainExecute.exe"));
        // MainExecute.exe marks the folder as HX, and the "<nsrsbh>.<machine number>" folder with
        // Bin\cc3268.dll is where FindDBFile looks for the database.
        var db = Touch(Path.Combine(hx, nsrsbh + ".499000123456", "Bin", "cc3268.dll"));
        using (var connection = new SqliteConnection("Data Source=" + db))
        using (var command = connection.CreateCommand())
        {
            connection.Open();
            // The schema script from beside the program creates table FP, and one row with BSZT 0
            // is added; MIN(KPRQ) over such rows later yields 2026-12-01 08:30.
            command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HXDBReader", "skfpdb.sql"))
                + "INSERT INTO FP (KPRQ, BSZT) VALUES ('2026-12-01 08:30:00', 0);";
            command.ExecuteNonQuery();
        }

        // BillstationCode and SoftFolder are missing, so CheckValid returns "请设置开票点、开票软件目录", which
        // pops up, and the setting is not saved.
        config.SaveSettings(new InvoiceSetting { Nsrsbh = nsrsbh });
        config.SaveSettings(new InvoiceSetting { Nsrsbh = nsrsbh, BillstationCode = "B1", SoftFolder = hx });
        Console.WriteLine("invoice setting: " + config.Setting.Nsrsbh + " " + config.Setting.SoftFolder);
        var enable = config.GetEnableSettings();
        Console.WriteLine("enable: " + enable.KillBw + " " + enable.EnableSetVolume);
        config.SaveFPRemainLimitWarnInfo(new List<RemainLimitWarnInfo> { new RemainLimitWarnInfo() });
        Console.WriteLine("warnings: " + config.GetFPRemainLimitWarnInfo().Count);

        config.Billingstations = new List<Billingstation> { new Billingstation { Stationcode = "B2", Name = "Head office", Nsrsbh = nsrsbh, Taxmeches = { new Taxmech { Mechcode = "M1" } } } };
        // B1 is not in the list, so the current station falls back to the first one, B2 "Head
        // office".
        config.ResetInvoiceSetting(config.Billingstations);
        Console.WriteLine("station: " + config.GetCurrentBillingstation().Name + ", device " + config.GetCurrntTaxmech().Mechcode);

        Console.WriteLine("HX database: " + DBHelper.FindDBFile(hx, nsrsbh));
        // Reads Setting.Nsrsbh and Setting.SoftFolder, which at this point point at the HX folder
        // just built.
        Console.WriteLine("first offline: " + DBHelper.GetFirstOfflineKPRQ());
        var bw = Path.Combine(work, "bw");
        Touch(Path.Combine(bw, "kp.exe"));
        Touch(Path.Combine(bw, nsrsbh, "661234567890.dat"));
        // The BW lookup depends on Setting.SoftFolder. Its tests return null when SoftFolder
        // points elsewhere, so the setting must be moved to bw first.
        config.Setting.SoftFolder = bw;
        Console.WriteLine("BW database: " + DBHelper.FindDBFile(bw, nsrsbh));

        Console.WriteLine("area: " + AreaUtils.getAreaNameByNsrsbh(nsrsbh) + " " + AreaUtils.getAreaCodeByNsrsbh(nsrsbh));

        var zip = Path.Combine(work, "pack.zip");
        using (var stream = new ZipOutputStream(File.Create(zip)))
        {
            stream.PutNextEntry(new ZipEntry("kp/readme.txt"));
            stream.WriteByte((byte)'x');
        }
        // Extracts into a "pack" folder beside the zip. The result is the entry's top folder, here
        // "kp\".
        Console.WriteLine("unzipped: " + FileHelper.UnZip(zip, null));

        Console.WriteLine("jwt: " + SignUtils.Sign(new Dictionary<string, string> { { "nsrsbh", nsrsbh } }));
        var doc = XDocument.Parse("<Invoice><Fphm>00001</Fphm><Fphm>00002</Fphm></Invoice>");
        // Prints "00001 of 2": the first Fphm element and the count of all Fphm elements.
        Console.WriteLine("xml: " + XmlHelper.GetValueOfAutoFirstXml(doc, "Fphm") + " of " + XmlHelper.GetSizeOfElementKey(doc, "Fphm"));
        Directory.Delete(work, true);
    }
}
