/*
 * JSON model of the payment method used: method type, last four card digits and card network, all
 * as strings.
 */
using Newtonsoft.Json;

namespace ZallaTix.Sdk.Models.YandexModels
{
    public class PaymentMethod
    {
        [JsonProperty("methodType")]
        public string MethodType { get; set; }

        [JsonProperty("cardLast4")]
        public string CardLast4 { get; set; }

        [JsonProperty("cardNetwork")]
        public string CardNetwork { get; set; }
    }
}
