/*
 * One order line as sent to the Bravanex app, with its properties serialized under lower-case JSON
 * names.
 */
using Newtonsoft.Json;

namespace Plugin.PelnoLor.App.Models.Bravanex
{
    public class BravanexOrderItem
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("sum")]
        public decimal Sum { get; set; }
    }
}
