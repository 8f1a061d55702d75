using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    /// <summary>
    /// One cart line. The JSON names come from JsonProperty, so renaming a property does not change
    /// what is sent.
    /// </summary>
    public class PurchaseCartPosition
    {
        [JsonProperty("product")]
        public PositionProduct Product { get; set; }

        [JsonProperty("quantity")]
        public decimal Quantity { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        /// <summary>The discount of the marketing actions and promocodes on this position.</summary>
        [JsonProperty("discount")]
        public decimal Discount { get; set; }
    }
}
