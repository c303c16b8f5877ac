/*
 * Model for one feed post deserialized from JSON, with display properties derived from Message.
 * IsAnnouncement, MessageNoStuff, HasLink and Links are each computed on their first read and
 * cached in a private field, so changing Message afterwards does not update them. IsAlert and
 * IsTipAlert do not come from JSON. When set, they replace the date text in CreatedTimeDisplay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Valdavio.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Valdavio.Models
{
    public class FeedItem
    {
        /// <summary>
        /// Null means not yet computed; the getter fills it once.
        /// </summary>
        private bool? isAnnouncement;

        [JsonIgnore]
        public bool IsAnnouncement
        {
            get
            {
                if (!isAnnouncement.HasValue)
                {
                    // Lowercasing makes the tag match in any case; Message must be non-null at
                    // this point.
                    isAnnouncement = Message.ToLower().Contains("#announcement");
                    return isAnnouncement.Value;
                }

                return isAnnouncement.Value;
            }
        }

        [JsonIgnore]
        public bool IsAlert { get; set; }

        [JsonIgnore]
        public bool IsTipAlert { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        private string messageNoStuff;

        [JsonIgnore]
        public string MessageNoStuff
        {
            get
            {
                if (messageNoStuff != null)
                    return messageNoStuff;
                // Replace is case-sensitive, so "#Announcement hi" keeps its tag even though
                // IsAnnouncement is true; Trim removes spaces left at the ends.
                messageNoStuff = Message.Replace("#announcement", "").Replace("#grooming", "").Trim();

                return messageNoStuff;
            }
        }

        [JsonProperty("created_time")]
        public DateTime CreatedTime { get; set; }

        [JsonIgnore]
        public string CreatedTimeDisplay
        {
            get
            {
                // The tip alert wins over the alert; otherwise the text looks like "Mon, Jan 6 at
                // 3:05 PM", with names and the time format taken from the current culture.
                if (IsTipAlert) return "Support App Development";
                if (IsAlert) return "Today";
                return string.Format("{0:ddd, MMM d} at {1}", CreatedTime, CreatedTime.ToShortTimeString());
            }
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("picture")]
        public string Picture { get; set; }

        [JsonProperty("full_picture")]
        public string FullPicture { get; set; }

        [JsonIgnore]
        public bool HasPicture => !string.IsNullOrWhiteSpace(FullPicture);

        private bool? hasLink;
        private List<ALink> links;

        readonly Regex linkParser = new Regex(
            @"\b(?:https?://|www\.)\S+\b",
            RegexOptions.Compiled | RegexOptions.IgnoreCase);

        [JsonIgnore]
        public bool HasLink
        {
            get
            {
                if (!hasLink.HasValue)
                {
                    // Uses the same regex as Links, but HasLink can be true while Links is empty
                    // when no match parses as a Uri.
                    hasLink = linkParser.IsMatch(Message);
                    return hasLink.Value;
                }

                return hasLink.Value;
            }
        }

        [JsonIgnore]
        public List<ALink> Links
        {
            get
            {
                if (links != null)
                {
                    return links;
                }

                // The list is created before scanning, so a message with no links caches an empty
                // list and is not scanned again.
                links = new List<ALink>();
                var matches = linkParser.Matches(Message);
                foreach (var match in matches)
                {
                    // Each match gets its own try, so an unparsable link skips only that match and
                    // the rest are still added.
                    try
                    {
                        var link = match.ToString();
                        if (link.StartsWith("www.", StringComparison.OrdinalIgnoreCase))
                            link = "http://" + link;
                        var uri = new Uri(link);
                        var allParts = uri.Host.Split('.').ToList();
                        var parent = string.Empty;
                        // Parent keeps the last two host labels: "a.b.example.com" becomes
                        // "example.com", while "example.com" or a single-label host stays whole.
                        if (allParts.Count > 2)
                        {
                            parent = allParts[allParts.Count - 2] + "." + allParts[allParts.Count - 1];
                        }
                        else
                        {
                            parent = uri.Host;
                        }
                        links.Add(new ALink { Uri = link, Parent = parent });
                    }
                    catch (Exception)
                    {
                    }
                }
                return links;
            }
        }

    }
}
