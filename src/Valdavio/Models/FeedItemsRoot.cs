/*
 * Wraps the JSON object whose "data" array holds the feed items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valdavio.Models
{
    public class FeedItemsRoot
    {
        [JsonProperty("data")]
        public List<FeedItem> Data { get; set; }
    }
}
