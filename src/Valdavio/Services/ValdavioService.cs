/*
 * Fetches the club's JSON files from BaseUrl and caches each under its file name for ten minutes.
 * A Get call returns the cached copy while it is fresh and forceRefresh is false; otherwise it
 * downloads, stores and returns new data. The Cache methods return the last stored copy whatever
 * its age. DownloadFile writes raw bytes to a path and bypasses the cache.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using Valdavio.Models;

namespace Valdavio.Services
{
    public static class ValdavioService
    {
        public static string BaseUrl { get; set; } = "https://skiclub.example/app/";

        static readonly HttpClient client = new HttpClient();

        public static Task<GroomingRoot> GetGrooming(bool forceRefresh) => Get<GroomingRoot>("grooming.json", forceRefresh);

        public static GroomingRoot GetGroomingCache() => Barrel.Current.Get<GroomingRoot>("grooming.json");

        public static Task<FeedItemsRoot> GetFeedItems(bool forceRefresh) => Get<FeedItemsRoot>("feed.json", forceRefresh);

        public static FeedItemsRoot GetFeedItemsCache() => Barrel.Current.Get<FeedItemsRoot>("feed.json");

        public static Task<EventsRoot> GetEvents(bool forceRefresh) => Get<EventsRoot>("events.json", forceRefresh);

        public static EventsRoot GetEventsCache() => Barrel.Current.Get<EventsRoot>("events.json");

        public static Task<WeatherFeedItem> GetWeather(bool forceRefresh) => Get<WeatherFeedItem>("weather.json", forceRefresh);

        public static WeatherFeedItem GetWeatherCache() => Barrel.Current.Get<WeatherFeedItem>("weather.json");

        public static async Task DownloadFile(string relativePath, string targetPath)
        {
            var bytes = await client.GetByteArrayAsync(GetUrl(relativePath));
            File.WriteAllBytes(targetPath, bytes);
        }

        static string GetUrl(string relativePath) => BaseUrl.TrimEnd('/') + "/" + relativePath.TrimStart('/');

        static async Task<T> Get<T>(string key, bool forceRefresh)
        {
            if (!forceRefresh && !Barrel.Current.IsExpired(key))
                return Barrel.Current.Get<T>(key);

            // A failed request or bad JSON throws before Add, so the older cached entry survives
            // for the Cache methods.
            var json = await client.GetStringAsync(GetUrl(key));
            var data = JsonConvert.DeserializeObject<T>(json);
            Barrel.Current.Add(key, data, TimeSpan.FromMinutes(10));
            return data;
        }
    }
}
