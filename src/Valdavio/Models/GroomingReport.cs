/*
 * JSON model of one grooming report. It turns the HTML-ish ReportContent into display text and
 * converts CreatedAt to local time, and caches both. IsAlert and IsTipAlert do not come from JSON
 * and override DisplayDate, as in FeedItem.
 */
using System;
using Newtonsoft.Json;

namespace Valdavio.Models
{
    public class GroomingReport
    {
        [JsonIgnore]
        public bool IsTipAlert { get; set; }

        [JsonIgnore]
        public bool IsAlert { get; set; }

        [JsonProperty("reportType")]
        public string ReportType { get; set; }

        [JsonProperty("reportContent")]
        public string ReportContent { get; set; }

        private string finalContent;

        [JsonIgnore]
        public string ReportContentFinal
        {
            get
            {
                // The cache test uses IsNullOrWhiteSpace, so content that cleans down to blank is
                // recomputed on every read.
                if (!string.IsNullOrWhiteSpace(finalContent))
                {
                    return finalContent;
                }

                // Only these five sequences are handled, e.g. "<p>5&deg;</p>" becomes "5°"; other
                // tags and entities stay as they are. ReportContent must be non-null.
                finalContent = ReportContent.Replace("<p>", string.Empty).Replace("</p>", string.Empty).Replace("&nbsp;", string.Empty).Replace("&deg;", "°").Replace("&rsquo;", "'");
                return finalContent;
            }
        }


        [JsonProperty("reportAuthor")]
        public string ReportAuthor { get; set; }

        [JsonProperty("reportTimestamp")]
        public DateTime ReportTimestamp { get; set; }

        [JsonProperty("reportMachine")]
        public string ReportMachine { get; set; }

        [JsonProperty("reportExpire")]
        public DateTime ReportExpire { get; set; }

        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Cached local conversion of CreatedAt; later changes to CreatedAt are not reflected.
        /// </summary>
        private DateTime? local;

        [JsonIgnore]
        public DateTime CreatedAtLocal
        {
            get
            {
                if (!local.HasValue)
                {
                    local = CreatedAt.ToLocalTime();
                    return local.Value;
                }
                return local.Value;
            }
        }

        [JsonIgnore]
        public string DisplayDate
        {
            get
            {
                // Same precedence as FeedItem: tip alert, then alert, then the formatted local
                // creation time.
                if (IsTipAlert) return "Support App Development";
                if (IsAlert) return "Today";
                return string.Format("{0:ddd, MMM d} at {1}", CreatedAtLocal, CreatedAtLocal.ToShortTimeString());
            }
        }
    }
}
