/*
 * Serializable settings for connecting to the payment service; the defaults apply whenever the
 * JSON omits a key.
 */
using Newtonsoft.Json;

namespace ZallaTix.Sdk.Models
{
    public class PriroTiaConfiguration
    {
        [JsonProperty("server")]
        public string Server { get; set; } = "https://pay.yandex.ru";

        [JsonProperty("authorization_token")]
        public string AuthorizationToken { get; set; } = "<AUTHORIZATION_TOKEN>";

        [JsonProperty("branch_id")]
        public string BranchId { get; set; }
        
        /// <summary>
        /// The C# name OrderPrefix maps to the JSON key order_mask.
        /// </summary>
        [JsonProperty("order_mask")]
        public string OrderPrefix { get; set; } = "iiko-integration";
    }
}
