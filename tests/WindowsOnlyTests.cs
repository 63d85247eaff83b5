/*
 * Checks, on Windows only, that FileHelper.Bytes2File unpacks a zipped DLL into the base directory
 * and that ProgramHelper's tray refresh calls run without throwing.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using peldavik.windows.dzfp.Common.Helpers;
using peldavik.windows.dzfp.Contract.Models;

namespace peldavik.windows.dzfp.Common.Tests
{
    public class WindowsOnlyTests
    {
        [WindowsFact]
        public void Bytes2FileUnpacksTheDllNamedInTheZip()
        {
            AppConfigHelper.GetInstance().Setting = new InvoiceSetting { Nsrsbh = "914403001234567890", SoftFolder = TestFolders.NewFolder() };
            var buffer = new MemoryStream();
            // Disposing the zip stream finishes the archive before ToArray reads it; the entry
            // sits under kp/, yet the file is expected by bare name.
            using (var stream = new ZipOutputStream(buffer))
            {
                stream.PutNextEntry(new ZipEntry("kp/dzfp-test.dll"));
                stream.WriteByte(1);
            }
            var dll = AppDomain.CurrentDomain.BaseDirectory + "dzfp-test.dll";

            Assert.Equal(0, FileHelper.Bytes2File(buffer.ToArray(), "dzfp-test.dll"));
            Assert.True(File.Exists(dll));
            File.Delete(dll);
        }

        [WindowsFact]
        public void TrayIconsAreRefreshed()
        {
            // Passes if neither call throws.
            ProgramHelper.RefreshTrayIcon();
            ProgramHelper.RefreshNotifyIcon();
        }
    }
}
