using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class PurchaseCart
    {
        [JsonProperty("total_price")]
        public decimal TotalPrice { get; set; }

        [JsonProperty("total_discount")]
        public decimal TotalDiscount { get; set; }

        [JsonProperty("positions")]
        public ReadOnlyCollection<PurchaseCartPosition> Positions { get; set; }

        [JsonProperty("text_blocks")]
        public ReadOnlyCollection<PurchaseCartTextBlock> TextBlocks { get; set; }
    }

    public class PurchaseCartPosition
    {
        [JsonProperty("num")]
        public int Num { get; set; }

        [JsonProperty("product")]
        public PositionProduct Product { get; set; }

        [JsonProperty("category")]
        public PositionCategory Category { get; set; }

        [JsonProperty("quantity")]
        public decimal Quantity { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("total_price")]
        public decimal TotalPrice { get; set; }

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
