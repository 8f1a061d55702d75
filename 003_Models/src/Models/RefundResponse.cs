/*
 * Wraps the refund result as a single operation object from the service.
 */
using Newtonsoft.Json;
using ZallaTix.Sdk.Models.YandexModels;

namespace ZallaTix.Sdk.Models
{
    public class RefundResponse
    {
        [JsonProperty("operation")]
        public Operation? Operation { get; set; }
    }
}
