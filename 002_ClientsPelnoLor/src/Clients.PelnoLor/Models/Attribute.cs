/*
 * Plain Json.NET data shape that pairs a list of string values with a single type label.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class Attribute
    {
        [JsonProperty("vals")]
        public ReadOnlyCollection<string> Vals { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
