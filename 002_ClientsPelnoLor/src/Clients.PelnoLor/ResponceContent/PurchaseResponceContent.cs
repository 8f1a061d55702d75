/*
 * Response carrying a purchase and its cart under the purchase and cart keys.
 */
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class PurchaseResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("purchase")]
        public PurchaseData Purchase { get; set; }

        [JsonProperty("cart")]
        public PurchaseCart Cart { get; set; }
    }
}
