/*
 * Response naming a removed purchase by its id and order number, both kept as strings.
 */
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class DeletedPurchaseResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("order_num")]
        public string OrderNum { get; set; }
    }
}
