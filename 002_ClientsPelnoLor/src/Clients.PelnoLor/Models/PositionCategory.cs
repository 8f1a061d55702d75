/*
 * Position category identified only by its sku string, on top of BasePelnoLorModel.
 */
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class PositionCategory : BasePelnoLorModel
    {
        [JsonProperty("sku")]
        public string Sku { get; set; }
    }
}
