/*
 * Carries the payment status string the client's Pay call returns as data.
 */
using Newtonsoft.Json;

namespace ZallaTix.Sdk.Models
{
    public class PaymentResponse
    {
        [JsonProperty("quickpayPaymentStatus")]
        public string? QuickPayPaymentStatus { get; set; }
    }
}
