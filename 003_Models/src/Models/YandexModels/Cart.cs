/*
 * JSON model of an order cart with camelCase keys; Order's convenience constructor fills only
 * Items and Total.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZallaTix.Sdk.Models.YandexModels
{
    public class Cart
    {
        [JsonProperty("items")]
        public ICollection<Item> Items { get; set; }

        [JsonProperty("total")]
        public Total Total { get; set; }

        [JsonProperty("cartId")]
        public string CartId { get; set; }

        [JsonProperty("externalId")]
        public string ExternalId { get; set; }

        /// <summary>
        /// Coupons, discounts and measurements are untyped object, so Json.NET keeps whatever JSON
        /// they hold as token objects.
        /// </summary>
        [JsonProperty("coupons")]
        public object Coupons { get; set; }

        [JsonProperty("discounts")]
        public object Discounts { get; set; }

        [JsonProperty("measurements")]
        public object Measurements { get; set; }
    }
}
