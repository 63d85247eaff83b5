/*
 * Installs fonts shipped in the application's Fonts folder into the Windows fonts folder, and
 * replaces WPF's GlobalUserInterface.CompositeFont with the copy next to the executable.
 * InstallFont first calls IsFontInstalled to check the family name. It then copies the file,
 * registers it with AddFontResource and records it in the fonts section through
 * WriteProfileString. CompositeFontReplace keeps a one-time .bak of each framework copy before it
 * overwrites both the 32-bit and 64-bit files.
 */
using System.Drawing.Text;
using System.IO;
using System.Runtime.InteropServices;
using NLog;
using System;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public class FontHelper
    {
        private static readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 判断系统是否安装改字体
        /// </summary>
        /// <param name="name">字体名称</param>
        /// <returns>如果已安装, 则返回true; 否则返回false</returns>
        public static bool IsFontInstalled(string name = "OCR A Extended")
        {
            // The check compares family names ignoring case, so the argument must be a family name
            // like the default, not a font file name.
            using (InstalledFontCollection installedFontCollection = new InstalledFontCollection())
            foreach (System.Drawing.FontFamily fontFamily in installedFontCollection.Families)
            {
                if (name.Equals(fontFamily.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    logger.Info("本机已安装字体" + name);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 将相应的字体安装到系统字体目录
        /// </summary>
        /// <param name="sFontFileName">字体文件名(.ttf .TTF后缀名结尾)</param>
        /// <param name="sFontName">字体名称 （打开Win7 【系统字体目录中选择查看相应字体的属性 】选择常规属性 中看到的）</param>
        /// <returns>成功true 失败返回 false</returns>
        public static bool InstallFont(string sFontFileName, string sFontName)
        {
            // A font that is already installed returns true without copying anything.
            if (IsFontInstalled(sFontName)) return true;
            // Destination example: WINDIR C:\Windows and file x.ttf give C:\Windows\fonts\x.ttf;
            // the source is BaseDirectory\Fonts\x.ttf.
            string sFonts = string.Format("{0}\\fonts\\{1}", System.Environment.GetEnvironmentVariable("WINDIR"), sFontFileName);
            var sourceFontsPath = AppDomain.CurrentDomain.BaseDirectory+"Fonts\\" + sFontFileName;
            try
            {
                if (File.Exists(sourceFontsPath))
                {
                    // Overwrites any existing file of the same name, and a copy failure such as
                    // denied access is caught below and returns false.
                    File.Copy(sourceFontsPath, sFonts, true);
                    AddFontResource(sFonts);
                    // The entry key is the font name followed directly by "(TrueType)" with no
                    // space, e.g. "X(TrueType)", and its value is the bare file name.
                    WriteProfileString("fonts", sFontName + "(TrueType)", sFontFileName);
                    logger.Info("拷贝字体到"+ sFonts);
                }
                else
                {
                    logger.Info("未找到" + sourceFontsPath);
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Error($"Message: {ex.Message} StackTrace: {ex.StackTrace} InnerException: {ex.InnerException}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// WriteProfileString 声明
        /// </summary>
        /// <param name="lpszSection"></param>
        /// <param name="lpszKeyName"></param>
        /// <param name="lpszString"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern int WriteProfileString(string lpszSection,
           string lpszKeyName, string lpszString);

        /// <summary>
        /// AddFontResource 声明
        /// </summary>
        /// <param name="lpFileName"></param>
        /// <returns></returns>
        [DllImport("gdi32")]
        public static extern int AddFontResource(string lpFileName);

        public static void CompositeFontReplace()
        {
            try
            {
                string windir = System.Environment.GetEnvironmentVariable("WINDIR");
                string orginalPath = windir + @"\Microsoft.NET\Framework\v4.0.30319\WPF\Fonts\GlobalUserInterface.CompositeFont";
                string orginalPath64 = windir + @"\Microsoft.NET\Framework64\v4.0.30319\WPF\Fonts\GlobalUserInterface.CompositeFont";
                string sInputFnPath = AppDomain.CurrentDomain.BaseDirectory + "GlobalUserInterface.CompositeFont";
                // The .bak is made only when none exists, so repeated calls keep the first
                // original rather than an earlier replacement.
                if(File.Exists(orginalPath) && !File.Exists(orginalPath + ".bak"))
                {
                    File.Move(orginalPath, orginalPath + ".bak");
                }
                if (File.Exists(orginalPath64) && !File.Exists(orginalPath64 + ".bak"))
                {
                    File.Move(orginalPath64, orginalPath64 + ".bak");
                }
                // The copies run even when no original existed; if the 32-bit copy throws, the
                // 64-bit copy is skipped and the exception is only logged.
                File.Copy(sInputFnPath, orginalPath, true);
                File.Copy(sInputFnPath, orginalPath64, true);
            }
            catch(Exception ex)
            {
                logger.Info("GlobalUserInterface.CompositeFont ex:" + ex.Message + "," + ex.StackTrace);
            }
        }

    }
}
