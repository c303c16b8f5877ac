/*
 * JSON model for one groomed trail, plus display values for a list row. The Manual flag chooses
 * which grooming fields are shown: the manual date and Distance, or the automatic date and
 * LastGroomedDistance. DistanceDisplay is cached on first read. The other display properties are
 * recomputed on each read. DiffId alone drives the icon and the colour.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Valdavio.Models
{
    public class GroomedTrail
    {
        [JsonProperty("piste:difficulty")]
        public string PisteDifficulty { get; set; }

        [JsonProperty("diffId")]
        public int DiffId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("open")]
        public bool Open { get; set; }

        [JsonProperty("trackType")]
        public string TrackType { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("distance")]
        public double Distance { get; set; }



        /// <summary>
        /// Cache for DistanceDisplay; once it is filled, later changes to Manual or to the
        /// distances are not reflected.
        /// </summary>
        private string distanceDisplay;
        /// <summary>
        /// Uses LastGroomedDistance when Manual is false and Distance when it is true, divides by
        /// 1000 and formats with two decimals: 12345 gives "12.35", and N2 adds culture group
        /// separators.
        /// </summary>
        [JsonIgnore]
        public string DistanceDisplay => 
            distanceDisplay ?? (distanceDisplay = !Manual 
                                    ? (LastGroomedDistance / 1000.0).ToString("N2") 
                                    : (Distance / 1000.0).ToString("N2"));

        [JsonProperty("lastGroomedManual")]
        public DateTime LastGroomedManual { get; set; }

        [JsonProperty("lastGroomedManualClass")]
        public string LastGroomedManualClass { get; set; }

        [JsonProperty("lastGroomed")]
        public DateTime LastGroomed { get; set; }

        [JsonProperty("lastGroomedClass")]
        public string LastGroomedClass { get; set; }

        [JsonProperty("lastGroomedDistance")]
        public double LastGroomedDistance { get; set; }



        [JsonProperty("manual")]
        public bool Manual { get; set; }

        /// <summary>
        /// Single source for the grooming time, used by both LastGroomedDisplay and Attributes.
        /// </summary>
        [JsonIgnore]
        public DateTime TheLastGroom => Manual ? LastGroomedManual : LastGroomed;

        [JsonIgnore]
        public string LastGroomedDisplay
        {
            get
            {
                // ToLocalTime treats an Unspecified kind as UTC. A grooming on today's local date
                // shows only the time; otherwise it shows month/day without leading zeros, e.g.
                // "3/7 6:30 AM".
                var date = TheLastGroom.ToLocalTime();
                if (date.Date == DateTime.Now.Date)
                {
                    return date.ToShortTimeString();
                }
                else
                {
                    return string.Format("{0}/{1} {2}", date.Month, date.Day, date.ToShortTimeString());
                }
            }
        }

        [JsonIgnore]
        public FontAttributes Attributes
        { 
            get
            {
                var date = TheLastGroom.ToLocalTime();
                // Bold marks trails groomed on today's local date, using the same test as
                // LastGroomedDisplay.
                return (date.Date == DateTime.Now.Date) ? FontAttributes.Bold : FontAttributes.None;
            }
        }


        [JsonIgnore]
        public string DifficultyIcon
        {
            get
            {
                // Only DiffId 1, 3 and 4 map to glyphs; any other value yields an empty string and
                // no icon.
                switch (DiffId)
                {
                    case 1: return "\uF111";
                    case 3: return "\uF0C8";
                    case 4: return "\uF3A5";
                    default: return string.Empty;
                }
            }
        }

        [JsonIgnore]
        public Color DifficultyColor
        {
            get
            {
                // Colours come from the application resource dictionary by key, so those keys must
                // be defined; unknown DiffId values reuse the green used for 1.
                switch (DiffId)
                {
                    case 1: return (Color)Application.Current.Resources["SystemGreen"];
                    case 3: return (Color)Application.Current.Resources["SystemBlue"];
                    case 4: return (Color)Application.Current.Resources["SystemRed"];
                    default: return (Color)Application.Current.Resources["SystemGreen"];
                }
            }
        }
    }
}
