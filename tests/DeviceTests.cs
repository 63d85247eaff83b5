/*
 * Checks how device folders are found and read. HX folders are built with a real SQLite invoice
 * database from skfpdb.sql, and BW folders with a marker program plus a .dat file under the
 * taxpayer ID. DBHelper and DeviceInfo read the shared AppConfigHelper.Setting, so each test sets
 * SoftFolder, and sometimes Nsrsbh, before calling them.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Mono.Data.Sqlite;
using Xunit;
using peldavik.windows.dzfp.Common.Helpers;
using peldavik.windows.dzfp.Contract.Models;

namespace peldavik.windows.dzfp.Common.Tests
{
    public class DeviceTests
    {
        private const string Nsrsbh = "914403001234567890";
        private static readonly AppConfigHelper config = AppConfigHelper.GetInstance();

        /// <summary>An HX software folder whose database holds the given (KPRQ, BSZT) rows.</summary>
        private static string HxFolder(params object[] rows)
        {
            var soft = TestFolders.NewFolder();
            TestFolders.Touch(soft, "MainExecute.exe");
            var db = Path.Combine(soft, Nsrsbh + ".499000123456", "Bin", "cc3268.dll");
            Directory.CreateDirectory(Path.GetDirectoryName(db));
            using (var connection = new SqliteConnection("Data Source=" + db))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HXDBReader", "skfpdb.sql"));
                command.ExecuteNonQuery();
                command.CommandText = "INSERT INTO FP (KPRQ, BSZT) VALUES (@kprq, @bszt)";
                for (var i = 0; i < rows.Length; i += 2)
                {
                    // The command is reused, so the previous row's parameters are cleared to keep
                    // exactly one @kprq and one @bszt.
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@kprq", rows[i]);
                    command.Parameters.AddWithValue("@bszt", rows[i + 1]);
                    command.ExecuteNonQuery();
                }
            }
            return soft;
        }

        private static string BwFolder(string program, string datName)
        {
            var soft = TestFolders.NewFolder();
            TestFolders.Touch(soft, program);
            TestFolders.Touch(soft, Nsrsbh, datName);
            return soft;
        }

        [Fact]
        public void FindDBFileFindsHxAndBwDatabases()
        {
            var hx = HxFolder();
            Assert.Equal(hx + "\\" + Nsrsbh + ".499000123456\\Bin\\cc3268.dll", DBHelper.FindDBFile(hx, Nsrsbh));
            // A taxpayer ID with no matching "<id>.<machine>" folder gives "", not null.
            Assert.Equal("", DBHelper.FindDBFile(hx, "OTHER"));

            var bw = BwFolder("kp.exe", "661234567890.dat");
            // FindDBFile reads the BW layout from Setting.SoftFolder, so the setting is pointed at
            // each BW folder first. With another folder saved, the call gives null.
            config.Setting = new InvoiceSetting { SoftFolder = bw };
            Assert.Equal(bw + "\\" + Nsrsbh + "\\661234567890.dat", DBHelper.FindDBFile(bw, Nsrsbh));
            // newskkp.exe marks new BW, whose device file carries the _V2 suffix.
            var bw2 = BwFolder("newskkp.exe", "661234567890_V2.dat");
            config.Setting = new InvoiceSetting { SoftFolder = bw2 };
            Assert.Equal(bw2 + "\\" + Nsrsbh + "\\661234567890_V2.dat", DBHelper.FindDBFile(bw2, Nsrsbh));

            Assert.Equal("", DBHelper.FindDBFile(TestFolders.NewFolder(), Nsrsbh));
            config.Setting = new InvoiceSetting { SoftFolder = TestFolders.NewFolder() };
            Assert.Null(DBHelper.FindDBFile(bw, Nsrsbh));
        }

        [Fact]
        public void FindBwDbFileBySkpbhTakesTheV2FileForNewBw()
        {
            var bw = BwFolder("newskkp.exe", "661234567890_V2.dat");
            // For new BW the _V2 file is returned for the plain device number. An unknown number
            // gives "".
            Assert.Equal(Path.Combine(bw, Nsrsbh, "661234567890_V2.dat"), DBHelper.FindBwDbFileBySkpbh(bw, Nsrsbh, "661234567890"));
            Assert.Equal("", DBHelper.FindBwDbFileBySkpbh(bw, Nsrsbh, "000000000000"));
        }

        [Fact]
        public void FirstOfflineKPRQIsTheEarliestNotUploaded()
        {
            // 11-01 is already uploaded (BSZT 1). Of the two not uploaded, MIN(KPRQ) picks 12-01
            // 08:30, which comes back as a DateTime.
            var soft = HxFolder("2026-11-01 09:00:00", 1, "2026-12-02 10:15:00", 0, "2026-12-01 08:30:00", 0);
            config.Setting = new InvoiceSetting { Nsrsbh = Nsrsbh, SoftFolder = soft };
            Assert.Equal(new DateTime(2026, 12, 1, 8, 30, 0), DBHelper.GetFirstOfflineKPRQ());

            config.Setting.SoftFolder = HxFolder("2026-11-01 09:00:00", 1);
            Assert.Null(DBHelper.GetFirstOfflineKPRQ());

            config.Setting.SoftFolder = BwFolder("kp.exe", "661234567890.dat");
            // A BW folder has no HX database, so there is no offline date.
            Assert.Null(DBHelper.GetFirstOfflineKPRQ());
        }

        [Fact]
        public void DeviceInfoDescribesTheSavedOrGivenFolder()
        {
            // With skp.exe the folder counts as BW. Passing "" makes GetDeviceInfo use
            // Setting.SoftFolder, and SKPBH is the .dat name without its extension.
            var bw = BwFolder("skp.exe", "661234567890.dat");
            config.Setting = new InvoiceSetting { Nsrsbh = Nsrsbh, SoftFolder = bw };
            var info = DeviceInfo.GetDeviceInfo("");
            Assert.Equal(DeviceType.BW, info.Type);
            Assert.Equal(bw, info.Directory);
            Assert.Equal("661234567890", info.SKPBH);
            Assert.Equal(Nsrsbh, info.NSRSBH);
            Assert.True(info.bOK);

            var hx = DeviceInfo.GetDeviceInfo(HxFolder());
            Assert.Equal(DeviceType.HX, hx.Type);
            Assert.Equal("499000123456", hx.HXMachineNumber);

            // MainExecute.exe without a "<id>.<machine>\Bin" folder makes HX.CreateInstance throw.
            // The exception is caught and logged, and bOK stays false.
            var broken = TestFolders.NewFolder();
            TestFolders.Touch(broken, "MainExecute.exe");
            Assert.False(DeviceInfo.GetDeviceInfo(broken).bOK);
            Assert.Equal(DeviceType.UnKnown, DeviceInfo.GetDeviceInfo(TestFolders.NewFolder()).Type);
        }

        [Fact]
        public void HXSKPBHReadsTheDeviceNumber()
        {
            // HXSKPBH is expected to return the value of the JSDISK_DEVICE_NUMBER environment
            // variable.
            Environment.SetEnvironmentVariable("JSDISK_DEVICE_NUMBER", "661234567890");
            Assert.Equal("661234567890", ReadHXSKPBH());
        }

        /// <summary>
        /// NoInlining keeps the JIT from folding this property read into the test method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadHXSKPBH() { return HXHelper.HXSKPBH; }
    }
}
