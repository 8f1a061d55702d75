/*
 * Maps the JSON fields "id" and "name" to string properties for Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Clients.PelnoLor.Base
{
    public class BasePelnoLorModel
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
