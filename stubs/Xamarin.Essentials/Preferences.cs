// Stand-in for Xamarin.Essentials' Preferences: key/value pairs kept in preferences.json in FileSystem.AppDataDirectory.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Handles only string, int, bool and DateTime, and has no ContainsKey, Remove, Clear or
    /// shared-name overloads, all of which Xamarin.Essentials provides.
    /// </summary>
    public static class Preferences
    {
        static readonly object locker = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);

        public static DateTime Get(string key, DateTime defaultValue)
        {
            // Dates are kept as round-trip ("o") strings so that their Kind survives.
            var text = Read<string>(key, null);
            if (text == null)
                return defaultValue;

            DateTime value;
            if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
                return value;

            return defaultValue;
        }

        public static void Set(string key, string value) => Write(key, value == null ? null : new JValue(value));

        public static void Set(string key, int value) => Write(key, new JValue(value));

        public static void Set(string key, bool value) => Write(key, new JValue(value));

        /// <summary>
        /// Xamarin.Essentials stores a DateTime as its ToBinary long instead of a string.
        /// </summary>
        public static void Set(string key, DateTime value) => Write(key, new JValue(value.ToString("o", CultureInfo.InvariantCulture)));

        static T Read<T>(string key, T defaultValue)
        {
            lock (locker)
            {
                var token = Load()[key];
                if (token == null || token.Type == JTokenType.Null)
                    return defaultValue;

                try
                {
                    return token.ToObject<T>();
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
        }

        // A null value removes the key, as Xamarin.Essentials does.
        static void Write(string key, JToken value)
        {
            lock (locker)
            {
                var all = Load();
                if (value == null)
                    all.Remove(key);
                else
                    all[key] = value;

                Save(all);
            }
        }

        static JObject Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new JObject();

            using (var reader = new JsonTextReader(new StreamReader(path)))
            {
                // Keep date-like strings as strings.
                reader.DateParseHandling = DateParseHandling.None;
                try
                {
                    return JObject.Load(reader);
                }
                catch (JsonException)
                {
                    return new JObject();
                }
            }
        }

        static void Save(JObject all)
        {
            var path = FilePath;
            var temp = path + ".tmp";
            File.WriteAllText(temp, all.ToString(Formatting.Indented));
            File.Move(temp, path, true);
        }
    }
}
