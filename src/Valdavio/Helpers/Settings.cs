/*
 * Stores the app's settings as key/value pairs through Xamarin.Essentials Preferences, with no
 * copy held in memory. Each getter reads its key and falls back to the constant or expression
 * beside it when the key has never been written, and each setter writes straight back under the
 * same key. HasTippedAnything is the only value that is derived rather than stored. The DateTime
 * defaults are computed at the moment of each read, so an unset value changes from one read to the
 * next.
 */
using System;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valdavio.Helpers
{
    public static class Settings
    {

        /// <summary>
        /// Default when "Theme" was never stored; TheTheme.SetTheme casts this int to AppTheme, so
        /// stored values must match that enum's numbering.
        /// </summary>
        private const int theme = 0;
        public static int Theme
        {
            get => Preferences.Get("Theme", theme);
            set => Xamarin.Essentials.Preferences.Set("Theme", value);
        }

        private const bool announcementsOnly = false;
        public static bool AnnouncementsOnly
        {
            get => Preferences.Get("AnnouncementsOnly", announcementsOnly);
            set => Xamarin.Essentials.Preferences.Set("AnnouncementsOnly", value);
        }

        private const bool useMetric = false;
        public static bool UseMetric
        {
            get => Preferences.Get("UseMetric", useMetric);
            set => Xamarin.Essentials.Preferences.Set("UseMetric", value);
        }

        /// <summary>
        /// Getter and setter are separate Preferences calls, so an increment is a read followed by
        /// a write and is not atomic.
        /// </summary>
        private const int timesUsed = 0;
        public static int TimesUsed
        {
            get => Preferences.Get("TimesUsed", timesUsed);
            set => Xamarin.Essentials.Preferences.Set("TimesUsed", value);
        }

        private const bool hasTipped = false;
        public static bool HasTipped
        {
            get => Preferences.Get("HasTipped", hasTipped);
            set => Xamarin.Essentials.Preferences.Set("HasTipped", value);
        }

        private const bool hasTippedSub = false;
        public static bool HasTippedSub
        {
            get => Preferences.Get("HasTippedSub", hasTippedSub);
            set => Xamarin.Essentials.Preferences.Set("HasTippedSub", value);
        }

        public static DateTime SubExpirationDate
        {
            // When nothing is stored, this yields one day before the current UTC time, so an unset
            // expiration is already in the past at the moment it is read.
            get => Preferences.Get("SubExpirationDate", DateTime.UtcNow.AddDays(-1.0));
            set => Xamarin.Essentials.Preferences.Set("SubExpirationDate", value);
        }

        private const bool showSupportPopUp = true;
        public static bool ShowSupportPopUp
        {
            get => Preferences.Get("ShowSupportPopUp", showSupportPopUp);
            set => Xamarin.Essentials.Preferences.Set("ShowSupportPopUp", value);
        }

        private const bool showNews = true;
        public static bool ShowNews
        {
            get => Preferences.Get("ShowNews", showNews);
            set => Xamarin.Essentials.Preferences.Set("ShowNews", value);
        }

        /// <summary>
        /// Not persisted; true when either tip flag is set and recomputed on every read.
        /// </summary>
        public static bool HasTippedAnything => HasTipped || HasTippedSub;

        public static string ProReceipt
        {
            // Empty string when nothing has been stored, the same fallback as ProPrice and
            // SubPrice below.
            get => Preferences.Get("ProReceipt", string.Empty);
            set => Xamarin.Essentials.Preferences.Set("ProReceipt", value);
        }

        public static string ProPrice
        {
            get => Preferences.Get("ProPrice", string.Empty);
            set => Xamarin.Essentials.Preferences.Set("ProPrice", value);
        }

        public static string SubPrice
        {
            get => Preferences.Get("SubPrice", string.Empty);
            set => Xamarin.Essentials.Preferences.Set("SubPrice", value);
        }

        public static DateTime ProPriceDate
        {
            // When unset, this returns the current UTC time, so a missing value reads as "just
            // now".
            get => Preferences.Get("ProPriceDate", DateTime.UtcNow);
            set => Xamarin.Essentials.Preferences.Set("ProPriceDate", value);
        }

        public static DateTime LastForceRefresh
        {
            // Same fallback as ProPriceDate: the current UTC time when the key was never written.
            get => Preferences.Get("LastForceRefresh", DateTime.UtcNow);
            set => Xamarin.Essentials.Preferences.Set("LastForceRefresh", value);
        }
    }
}
