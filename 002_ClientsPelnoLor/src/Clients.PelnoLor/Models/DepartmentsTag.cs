/*
 * One department tag, with its own id, its name and the id of its category.
 */
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class DepartmentsTag
    {
        [JsonProperty("category_id")]
        public int CategoryId { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
