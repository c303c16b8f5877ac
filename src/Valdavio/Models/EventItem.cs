/*
 * An event as read from JSON (name, description, start time), plus an IsAlert flag and start-time
 * text that the JSON never carries.
 */
using System;
using Newtonsoft.Json;

namespace Valdavio.Models
{
    public class EventItem
    {
        [JsonIgnore]
        public bool IsAlert { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("start_time")]
        public DateTime StartTime { get; set; }

        [JsonIgnore]
        public string StartTimeDisplay
        {
            get
            {
                if (IsAlert) return "Today";
                // Only UTC times are moved to local time; other kinds are shown unchanged.
                var time = StartTime.Kind == DateTimeKind.Utc ? StartTime.ToLocalTime() : StartTime;
                return string.Format("{0:ddd, MMM d} at {1}", time, time.ToShortTimeString());
            }
        }
    }
}
