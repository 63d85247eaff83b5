/*
 * Supports replacing an invoicing DLL from a downloaded zip. Bytes2File writes the bytes to the
 * application folder under the device's tax number and extracts them with UnZip. It then moves the
 * named DLL from the extracted tree over the copy in the application folder. UnZip streams entries
 * with SharpZipLib and skips any entry whose resolved path leaves the target folder. It also
 * reports the first top-level folder it meets, which Bytes2File uses to find the DLL, and
 * GetFileVersionInfo reads a file's version resource.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using NLog;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public class FileHelper
    {
        private static readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 获取文件的版本号
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetFileVersionInfo(string path)
        {
            // The FileInfo constructor throws on malformed paths, such as null, empty or invalid
            // characters, and those give null. A missing file also gives null.
            FileInfo fileInfo = null;
            try
            {
                fileInfo = new FileInfo(path);
            }
            catch (Exception ex)
            {
                logger.Error($"Message: {ex.Message} StackTrace: {ex.StackTrace} InnerException: {ex.InnerException}");
                return null;
            }

            if (fileInfo != null && fileInfo.Exists)
            {
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(path);
                // A file without a version resource yields whatever FileVersion holds, which may
                // be null.
                return versionInfo.FileVersion;
            }

            logger.Error("GetFileVersionInfo 未找到文件!" + path);
            return null;
        }

        /// <summary>
        /// 解压功能(解压压缩文件到指定目录), 返回目录路径
        /// </summary>
        /// <param name="zipFilePath">解压文件名</param>
        /// <param name="unZipDir">指定目录</param>
        public static string UnZip(string zipFilePath, string unZipDir)
        {
            // Holds the first entry's top-level folder plus a backslash, e.g. entry
            // "pkg/sub/a.dll" gives "pkg\"; it stays "" if every entry sits at the zip's root.
            string firstLevelFileDir = "";

            //解压文件夹为空时默认与压缩文件同一级目录下，跟压缩文件同名的文件夹
            if (zipFilePath == string.Empty)
            {
                logger.Error("压缩文件不能为空！");
                throw new Exception("压缩文件不能为空！");
            }

            if (!File.Exists(zipFilePath))
            {
                logger.Error(zipFilePath + "压缩文件不存在！");
                throw new FileNotFoundException("压缩文件不存在！");
            }

            if (unZipDir == null || unZipDir == string.Empty)
            {
                // The default target is the zip path with its file name replaced by the name
                // without extension, e.g. C:\app\N.zip becomes C:\app\N. Replace acts on every
                // occurrence of that name in the path.
                unZipDir = zipFilePath.Replace(Path.GetFileName(zipFilePath), Path.GetFileNameWithoutExtension(zipFilePath));
            }

            // The trailing slash lets entry names be joined by plain concatenation below.
            if (!unZipDir.EndsWith("/"))
            {
                unZipDir += "/";
            }

            if (!Directory.Exists(unZipDir))
            {
                Directory.CreateDirectory(unZipDir);
            }

            // The trailing separator keeps a sibling folder such as C:\app\N2 from passing the
            // prefix test for C:\app\N.
            string baseFullPath = Path.GetFullPath(unZipDir);
            if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFullPath += Path.DirectorySeparatorChar;
            }

            using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string entryFullPath = Path.GetFullPath(unZipDir + theEntry.Name);
                    // After "..", segments are resolved by GetFullPath, and an entry landing
                    // outside the target is logged and not extracted.
                    if (!entryFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        logger.Error("压缩文件条目路径不在解压目录内：" + theEntry.Name);
                        continue;
                    }

                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);

                    if (directoryName.Length > 0)
                    {
                        // Only the first entry with a directory part sets this; entries in other
                        // top-level folders later do not change it.
                        if (firstLevelFileDir == "")
                            firstLevelFileDir = directoryName.Split('/', '\\')[0] + "\\";
                        Directory.CreateDirectory(unZipDir + directoryName);
                    }

                    if (!directoryName.EndsWith("/"))
                    {
                        directoryName += "/";
                    }

                    // Directory entries have an empty file name and create no file.
                    if (fileName != String.Empty)
                    {
                        using (FileStream streamWriter = File.Create(unZipDir + theEntry.Name))
                        {
                            // A 10,000,000-byte buffer is allocated for each file entry; Read
                            // returns 0 at the end of the current entry, which ends the copy loop.
                            int size = 10000000;
                            byte[] data = new byte[size];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return firstLevelFileDir;
        }

        public static int Bytes2File(byte[] buff, string dllName)
        {
            try
            {
                // The zip is written to BaseDirectory\<tax number>.zip, and because UnZip gets
                // null it extracts to BaseDirectory\<tax number>\.
                string sNo = DeviceInfo.GetDeviceInfo("").NSRSBH;
                string strZipPath = AppDomain.CurrentDomain.BaseDirectory + sNo + ".zip";
                File.WriteAllBytes(strZipPath, buff);
                string firstLevelFile = UnZip(strZipPath, null);
                // Example: tax number N, first folder "pkg\" and dllName x.dll give
                // BaseDirectory\N\pkg\x.dll.
                var unzipPath = AppDomain.CurrentDomain.BaseDirectory + sNo + @"\" + firstLevelFile + dllName;
                if (File.Exists(unzipPath))
                {
                    var dllPath = AppDomain.CurrentDomain.BaseDirectory + dllName;
                    if (File.Exists(dllPath))
                    {
                        try
                        {
                            // If the delete fails, the DLL is renamed to .bak after any older .bak
                            // is removed, which frees its name for the move below.
                            File.Delete(dllPath);
                        }
                        catch (Exception ex)
                        {
                            logger.Error($"Delete Dll Message: {ex.Message}{Environment.NewLine}StackTrace: {ex.StackTrace}{Environment.NewLine}InnerException: {ex.InnerException}");
                            if (File.Exists(dllPath + ".bak"))
                            {
                                File.Delete(dllPath + ".bak");
                            }
                            File.Move(dllPath, dllPath + ".bak");
                        }
                    }

                    // File.Move throws if dllPath still exists; that lands in the outer catch,
                    // which shows a message and returns 1, while 0 means the DLL was replaced.
                    File.Move(unzipPath, dllPath);
                    logger.Error("成功更新开票dll" + dllName);
                }
                else
                {
                    MessageBox.Show("解压开票dll未找到文件" + unzipPath);
                    logger.Error("解压文件夹未找到税号对应的" + unzipPath);
                    return 1;
                }

                return 0;
            }
            catch (Exception e)
            {
                MessageBox.Show("保存开票dll失败，请退出助手后重试");
                logger.Error($"Bytes2File:Message:{e.Message} StackTrace:{e.StackTrace} InnerException:{e.InnerException}");
                return 1;
            }
        }
    }
}
