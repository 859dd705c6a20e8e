// Stands in for the Android app's private data folder: PRIBETRO under the user's local data folder, or the folder
// named by the PRIBETRO_DATA environment variable (tests, and a run that starts its own Api stand-in, give each run
// a fresh one).
using System;
using System.IO;

namespace PRIBETRO.Stubs.Host.Platform
{
    public static class HostFolders
    {
        public static string DataDirectory
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("PRIBETRO_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PRIBETRO");
                }

                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }
}
