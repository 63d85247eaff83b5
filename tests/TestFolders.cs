using System;
using System.IO;
using Xunit;

// AppConfigHelper is one shared instance over files in HOME, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace peldavik.windows.dzfp.Common.Tests
{
    static class TestFolders
    {
        public static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "dzfp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Touch(string dir, params string[] parts)
        {
            var path = Path.Combine(dir, Path.Combine(parts));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "");
            return path;
        }
    }

    /// <summary>
    /// A test of code that needs WPF or Win32, which run on Windows only.
    /// </summary>
    public sealed class WindowsFactAttribute : FactAttribute
    {
        public WindowsFactAttribute()
        {
            if (Type.GetType("Mono.Runtime") != null || Environment.OSVersion.Platform != PlatformID.Win32NT)
                Skip = "needs WPF and Win32, which run on Windows only";
        }
    }
}
