/*
 * Status reply payload: the order, whose PaymentStatus and ReasonCode drive the processor's
 * polling, plus its operations and an untyped delivery block.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZallaTix.Sdk.Models.YandexModels;

namespace ZallaTix.Sdk.Models
{
    public class StatusResponse
    {
        [JsonProperty("order")]
        public Order? Order { get; set; }

        [JsonProperty("operations")]
        public ICollection<Operation>? Operations { get; set; }

        [JsonProperty("delivery")]
        public object? Delivery { get; set; }
    }
}
