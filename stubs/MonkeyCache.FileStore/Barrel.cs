// Stand-in for MonkeyCache.FileStore's Barrel: JSON entries with an expiry, one file each, under <cache>/<ApplicationId>/.
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MonkeyCache.FileStore
{
    public class Barrel
    {
        static readonly Barrel current = new Barrel();
        readonly object locker = new object();

        Barrel()
        {
        }

        public static string ApplicationId { get; set; } = string.Empty;

        public static Barrel Current => current;

        // <home>/cache/<ApplicationId>, where home is $VALDAVIO_HOME or ~/.valdavio; read at each use.
        string Folder
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ApplicationId))
                    throw new InvalidOperationException("Barrel.ApplicationId must be set before the barrel is used.");

                // Only this stub reads VALDAVIO_HOME; MonkeyCache itself does not read that
                // variable.
                var home = Environment.GetEnvironmentVariable("VALDAVIO_HOME");
                if (string.IsNullOrWhiteSpace(home))
                    home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".valdavio");

                var folder = Path.Combine(home, "cache", ApplicationId);
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var entry = new JObject
            {
                ["key"] = key,
                ["expiresUtc"] = DateTime.UtcNow.Add(expireIn).ToString("o", CultureInfo.InvariantCulture),
                ["data"] = data == null ? JValue.CreateNull() : JToken.FromObject(data)
            };

            lock (locker)
            {
                var path = PathOf(key);
                var temp = path + ".tmp";
                File.WriteAllText(temp, entry.ToString(Formatting.Indented));
                File.Move(temp, path, true);
            }
        }

        // The kept data whatever its age; default(T) when there is none.
        public T Get<T>(string key)
        {
            var entry = Load(key);
            var data = entry?["data"];
            if (data == null || data.Type == JTokenType.Null)
                return default(T);

            return data.ToObject<T>();
        }

        // True when there is no entry or its time has passed.
        public bool IsExpired(string key)
        {
            var entry = Load(key);
            if (entry == null)
                return true;

            var expires = DateTime.Parse((string)entry["expiresUtc"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return expires.ToUniversalTime() < DateTime.UtcNow;
        }

        JObject Load(string key)
        {
            lock (locker)
            {
                var path = PathOf(key);
                if (!File.Exists(path))
                    return null;

                using (var reader = new JsonTextReader(new StreamReader(path)))
                {
                    // Keep date-like strings as strings until the data is read into its type.
                    reader.DateParseHandling = DateParseHandling.None;
                    try
                    {
                        return JObject.Load(reader);
                    }
                    catch (JsonException)
                    {
                        return null;
                    }
                }
            }
        }

        // A key may hold any character: the file is named by its SHA-256 hash.
        string PathOf(string key)
        {
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            return Path.Combine(Folder, Convert.ToHexString(hash).ToLowerInvariant() + ".json");
        }
    }
}
