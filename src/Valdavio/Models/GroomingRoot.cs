/*
 * Top-level grooming JSON: "trails" and "reports" arrays, each left null when the key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Valdavio.Models
{
    public class GroomingRoot
    {
        [JsonProperty("trails")]
        public List<GroomedTrail> Trails { get; set; }

        [JsonProperty("reports")]
        public List<GroomingReport> Reports { get; set; }
    }
}
