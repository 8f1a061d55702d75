/*
 * Cart totals as the service returns them: position count, points, price and discount point
 * limits, plus nested extra points, text blocks and positions, each bound from its own snake_case
 * key.
 */
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class CartData : BasePelnoLorModel
    {
        [JsonProperty("positions_count")]
        public int PositionsCount { get; set; }

        [JsonProperty("extra_points")]
        public ExtraPoints ExtraPoints { get; set; }

        [JsonProperty("total_points")]
        public int TotalPoints { get; set; }

        [JsonProperty("text_blocks")]
        public ReadOnlyCollection<PurchaseCartTextBlock> TextBlocks { get; set; }

        [JsonProperty("total_price")]
        public decimal TotalPrice { get; set; }

        [JsonProperty("total_discount_points_max_for_user")]
        public int TotalDiscountPointsMaxForUser { get; set; }

        /// <summary>
        /// With no JsonProperty, Json.NET binds this from a key named like the property, matched
        /// without regard to case by default, so a "positions" key fills it.
        /// </summary>
        public ReadOnlyCollection<PurchaseCartPosition> Positions { get; set; }

        [JsonProperty("total_discount_points_max")]
        public int TotalDiscountPointsMax { get; set; }
    }
}
