// Stand-in for Xamarin.Essentials' FileSystem: the app's data folder is $VALDAVIO_HOME, or ~/.valdavio when that is not set.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        // Read at each access, so a test may set VALDAVIO_HOME before first use.
        public static string AppDataDirectory
        {
            get
            {
                var home = Environment.GetEnvironmentVariable("VALDAVIO_HOME");
                if (string.IsNullOrWhiteSpace(home))
                    home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".valdavio");

                Directory.CreateDirectory(home);
                return home;
            }
        }

        /// <summary>
        /// This sits inside the data folder here, while Xamarin.Essentials gives a separate cache
        /// folder.
        /// </summary>
        public static string CacheDirectory
        {
            get
            {
                var cache = Path.Combine(AppDataDirectory, "cache");
                Directory.CreateDirectory(cache);
                return cache;
            }
        }
    }
}
