/*
 * Wraps one decimal change in points, read from the points_delta key.
 */
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class ExtraPoints
    {
        [JsonProperty("points_delta")]
        public decimal PointsDelta { get; set; }
    }
}
