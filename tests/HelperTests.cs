/*
 * Checks the stateless helpers: area lookup by taxpayer ID, file version, zip extraction, font
 * install and composite-font replacement under a WINDIR redirected to a temp folder, JWT signing,
 * and XML lookups by position. Files are placed next to AppDomain.BaseDirectory, where the helpers
 * look for them, and the finally blocks remove them again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Jose;
using Xunit;
using peldavik.windows.dzfp.Common.Helpers;

namespace peldavik.windows.dzfp.Common.Tests
{
    public class HelperTests
    {
        [Fact]
        public void AreaIsFoundByTaxpayerId()
        {
            Assert.Equal("深圳", AreaUtils.getAreaNameByNsrsbh("914403001234567890"));
            Assert.Equal("4403", AreaUtils.getAreaCodeByNsrsbh("914403001234567890"));
            Assert.Equal("广东", AreaUtils.getAreaNameByNsrsbh("440100123456789"));
            Assert.Equal("4401", AreaUtils.getAreaCodeByNsrsbh("440100123456789"));
            Assert.Equal("上海", AreaUtils.getAreaNameByNsrsbh("319900123456789012"));
            Assert.Equal("3199", AreaUtils.getAreaCodeByNsrsbh("319900123456789012"));
            Assert.Equal("北京", AreaUtils.getAreaNameByNsrsbh("99990000123456789"));
            Assert.Equal("11", AreaUtils.getAreaCodeByNsrsbh("12100000400012502M"));
            // Input that matches no area, such as an empty or four-digit ID, falls back to 北京 and
            // code "11".
            Assert.Equal("北京", AreaUtils.getAreaNameByNsrsbh(""));
            Assert.Equal("北京", AreaUtils.getAreaNameByNsrsbh("4403"));
            Assert.Equal("11", AreaUtils.getAreaCodeByNsrsbh("4403"));
        }

        [Fact]
        public void FileVersionIsReadOrNull()
        {
            Assert.Equal("1.0.0.0", FileHelper.GetFileVersionInfo(typeof(FileHelper).Assembly.Location));
            Assert.Null(FileHelper.GetFileVersionInfo(Path.Combine(TestFolders.NewFolder(), "missing.dll")));
        }

        [Fact]
        public void UnZipExtractsAndSkipsEntriesOutsideTheFolder()
        {
            var dir = TestFolders.NewFolder();
            var zip = Path.Combine(dir, "pack.zip");
            using (var stream = new ZipOutputStream(File.Create(zip)))
            {
                // The second entry climbs out with "..", so UnZip must not write it beside the
                // zip.
                foreach (var name in new[] { "inner/a.txt", "../evil.txt" })
                {
                    stream.PutNextEntry(new ZipEntry(name));
                    var data = System.Text.Encoding.UTF8.GetBytes(name);
                    stream.Write(data, 0, data.Length);
                }
            }

            // Entries land in a folder named after the zip without ".zip". The result is the first
            // entry's top folder, with a backslash.
            Assert.Equal("inner\\", FileHelper.UnZip(zip, null));
            Assert.Equal("inner/a.txt", File.ReadAllText(Path.Combine(dir, "pack", "inner", "a.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
            Assert.Throws<FileNotFoundException>(() => FileHelper.UnZip(Path.Combine(dir, "none.zip"), null));
        }

        [Fact]
        public void FontsAreLookedUpAndCopiedToTheWindowsFolder()
        {
            Assert.False(FontHelper.IsFontInstalled("No Such Font Here"));

            var windir = TestFolders.NewFolder();
            Directory.CreateDirectory(Path.Combine(windir, "fonts"));
            // With WINDIR pointing at a temp folder, InstallFont copies into its fonts subfolder.
            // The font name is not installed, so a copy is made.
            Environment.SetEnvironmentVariable("WINDIR", windir);
            // The code joins file names to BaseDirectory as they are, as the program's own domain ends it with a separator.
            var fonts = AppDomain.CurrentDomain.BaseDirectory + "Fonts";
            var source = TestFolders.Touch(fonts, "dzfp-test.ttf");
            try
            {
                FontHelper.InstallFont("dzfp-test.ttf", "No Such Font Here");
                Assert.True(File.Exists(Path.Combine(windir, "fonts", "dzfp-test.ttf")));
            }
            finally
            {
                Directory.Delete(fonts, true);
            }
        }

        [Fact]
        public void CompositeFontIsReplacedAndTheOriginalKept()
        {
            var windir = TestFolders.NewFolder();
            Environment.SetEnvironmentVariable("WINDIR", windir);
            // Both the Framework and Framework64 WPF copies are replaced. The 32-bit original is
            // first renamed or copied to ".bak".
            var original = TestFolders.Touch(windir, "Microsoft.NET", "Framework", "v4.0.30319", "WPF", "Fonts", "GlobalUserInterface.CompositeFont");
            var original64 = TestFolders.Touch(windir, "Microsoft.NET", "Framework64", "v4.0.30319", "WPF", "Fonts", "GlobalUserInterface.CompositeFont");
            var replacement = AppDomain.CurrentDomain.BaseDirectory + "GlobalUserInterface.CompositeFont";
            File.WriteAllText(replacement, "composite");
            try
            {
                FontHelper.CompositeFontReplace();
                Assert.True(File.Exists(original + ".bak"));
                Assert.Equal("composite", File.ReadAllText(original));
                Assert.Equal("composite", File.ReadAllText(original64));
            }
            finally
            {
                File.Delete(replacement);
            }
        }

        [Fact]
        public void SignMakesAnHs256JwtWithTheGivenClaims()
        {
            var token = SignUtils.Sign(new Dictionary<string, string> { { "nsrsbh", "914403001234567890" } });
            Assert.Equal("HS256", JWT.Headers(token)["alg"]);
            var payload = JWT.Payload<Dictionary<string, object>>(token);
            Assert.Equal("piaoeda", payload["sub"]);
            Assert.Equal("914403001234567890", payload["nsrsbh"]);
            // A caller-supplied "sub" claim makes Sign return "" instead of a token.
            Assert.Equal("", SignUtils.Sign(new Dictionary<string, string> { { "sub", "other" } }));
        }

        [Fact]
        public void XmlLookupsPickByPosition()
        {
            // In document order, "a" holds 1 at the root, 2 inside b and 3 at the root.
            // AutoEinvoice takes the last match, AutoFirst the first, and GetValueOfItemInXml
            // takes a zero-based index, so 1 gives "2" and 3 gives null. The size counts all 3,
            // and a missing key gives null.
            var doc = XDocument.Parse("<r><a>1</a><b><a>2</a></b><a>3</a></r>");
            Assert.Equal("3", XmlHelper.GetValueOfAutoEinvoiceXml(doc, "a"));
            Assert.Equal("1", XmlHelper.GetValueOfAutoFirstXml(doc, "a"));
            Assert.Equal("2", XmlHelper.GetValueOfAutoEinvoiceXml(doc.Root.Element("b"), "a"));
            Assert.Equal("2", XmlHelper.GetValueOfItemInXml(doc, "a", 1));
            Assert.Null(XmlHelper.GetValueOfItemInXml(doc, "a", 3));
            Assert.Equal(3, XmlHelper.GetSizeOfElementKey(doc, "a"));
            Assert.Null(XmlHelper.GetValueOfAutoFirstXml(doc, "c"));
        }
    }
}
