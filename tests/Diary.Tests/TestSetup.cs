using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Tests
{
    static class TestSetup
    {
        /// <summary>Keeps every database and file of the run out of the user's real folders.</summary>
        [ModuleInitializer]
        internal static void UseTemporaryDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "diary-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public static string DataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }
}
