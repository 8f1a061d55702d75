/*
 * A purchase (its id, order number and price), serialized under the snake_case keys that its
 * attributes give.
 */
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class PurchaseData
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("order_num")]
        public string OrderNum { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }
    }
}
