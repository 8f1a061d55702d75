/*
 * A department tag category: its numeric id, its name and the DepartmentsTag entries listed under
 * it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class DepartmentsCategory
    {
        [JsonProperty("tags")]
        public ICollection<DepartmentsTag> Tags { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
