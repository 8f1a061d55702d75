/*
 * A purchase's cart (its total price and positions), serialized under the snake_case keys that its
 * attributes give.
 */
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
}
