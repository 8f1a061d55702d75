/*
 * Promo code group settings: integer status and type codes plus flags for applying items once and
 * for being enabled.
 */
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class PromocodeGroup : BasePelnoLorModel
    {
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("apply_items_once")]
        public bool IsApplyItemsOnce { get; set; }

        [JsonProperty("enabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("type")]
        public int Type { get; set; }
    }
}
