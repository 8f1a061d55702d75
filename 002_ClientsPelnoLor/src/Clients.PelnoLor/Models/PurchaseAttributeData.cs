/*
 * One purchase attribute definition: numeric id, alias, value type, description and creation date,
 * the date kept as the raw string from create_date.
 */
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class PurchaseAttributeData
    {
        [JsonProperty(PropertyName = "alias")]
        public string Alias { get; set; }

        [JsonProperty(PropertyName = "create_date")]
        public string CreateDate { get; set; }

        [JsonProperty(PropertyName = "value_type")]
        public string ValueType { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
    }
}
