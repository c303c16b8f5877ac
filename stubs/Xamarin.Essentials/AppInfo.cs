// Stand-in for Xamarin.Essentials' AppInfo and VersionTracking: the version is the entry assembly's.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        // "Major.Minor.Build" of the entry assembly's version (1.0.0 when there is none).
        public static string VersionString
        {
            get
            {
                var v = EntryVersion;
                return $"{v.Major}.{v.Minor}.{Math.Max(v.Build, 0)}";
            }
        }

        // The version's Revision when it has one above 0, else its Build.
        public static string BuildString
        {
            get
            {
                var v = EntryVersion;
                return (v.Revision > 0 ? v.Revision : Math.Max(v.Build, 0)).ToString();
            }
        }

        /// <summary>
        /// Xamarin.Essentials reads the version from the app package (manifest or bundle), not from
        /// an assembly.
        /// </summary>
        static Version EntryVersion => Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0, 0);
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;
    }
}
