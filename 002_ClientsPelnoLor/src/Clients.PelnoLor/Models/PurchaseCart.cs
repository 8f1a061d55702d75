using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class PurchaseCart
    {
        [JsonProperty("total_price")]
        public decimal TotalPrice { get; set; }

        [JsonProperty("positions")]
        public ReadOnlyCollection<PurchaseCartPosition> Positions { get; set; }
    }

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

    public class PurchaseCartTextBlock
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }
}
