/*
 * Department list response; it derives from no base class, and each Departments entry holds a
 * name, a numeric id, a time zone, a region, a points rate and an origin id.
 */
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class DepartmentResponseContent
    {
        [JsonProperty("departments")]
        public ReadOnlyCollection<Departments> Departments { get; set; }
    }

    public class Departments
    {
        [JsonProperty("name")]
        public string DepartmentName { get; set; }

        [JsonProperty("id")]
        public int ID { get; set; }

        [JsonProperty("timezone")]
        public string TimeZone { get; set; }

        [JsonProperty("region_id")]
        public string RegionId { get; set; }

        /// <summary>
        /// PointsRate arrives as a string, so callers must parse it before doing arithmetic.
        /// </summary>
        [JsonProperty("points_rate")]
        public string PointsRate { get; set; }

        [JsonProperty("origin_id")]
        public string OriginId { get; set; }
    }
}
