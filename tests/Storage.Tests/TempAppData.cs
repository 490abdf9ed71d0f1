using System;
using System.IO;

namespace Storage.Tests
{
    /// <summary>
    /// Under Mono the application data folder follows XDG_CONFIG_HOME; the tests point it at a
    /// temporary folder before anything reads it.
    /// </summary>
    internal static class TempAppData
    {
        private static readonly string dir = Path.Combine(Path.GetTempPath(), "vt-storage-" + Guid.NewGuid().ToString("N"));

        public static string Use()
        {
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }
    }
}
