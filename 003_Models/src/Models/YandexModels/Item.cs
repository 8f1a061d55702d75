/*
 * JSON model of one cart line item. Amounts and counts are strings, not numbers, so callers format
 * them; Order's constructor uses the invariant culture, so 150.5 is written as "150.5", not
 * "150,5".
 */
using Newtonsoft.Json;

namespace ZallaTix.Sdk.Models.YandexModels
{
    public class Item
    {
        [JsonProperty("productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// A nested object whose Count is itself a string.
        /// </summary>
        [JsonProperty("quantity")]
        public Quantity Quantity { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("skuId")]
        public string SkuId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Order's constructor sets only Total, ProductId, Quantity and Title; the other price
        /// fields stay null.
        /// </summary>
        [JsonProperty("total")]
        public string Total { get; set; }

        [JsonProperty("subtotal")]
        public string Subtotal { get; set; }

        [JsonProperty("discountedUnitPrice")]
        public string DiscountedUnitPrice { get; set; }

        [JsonProperty("unitPrice")]
        public string UnitPrice { get; set; }

        [JsonProperty("measurements")]
        public string Measurements { get; set; }

        [JsonProperty("receipt")]
        public string Receipt { get; set; }

        [JsonProperty("finalPrice")]
        public string FinalPrice { get; set; }

        [JsonProperty("pointsAmount")]
        public string PointsAmount { get; set; }

        [JsonProperty("features")]
        public string Features { get; set; }
    }
}
