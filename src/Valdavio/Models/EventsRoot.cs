/*
 * The events JSON's top level: its "data" array read as a list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valdavio.Models
{
    public class EventsRoot
    {
        [JsonProperty("data")]
        public List<EventItem> Data { get; set; }
    }
}
