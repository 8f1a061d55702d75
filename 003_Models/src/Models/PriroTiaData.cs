/*
 * Per-order payment data serialized with snake_case keys. ToString returns compact single-line
 * JSON through the ToJson extension, so logging or interpolating the object shows all of its
 * fields.
 */
using System;
using Newtonsoft.Json;
using Plugin.Sdk.Extensions;

namespace ZallaTix.Sdk.Models
{
    public class PriroTiaData
    {
        [JsonProperty("order_id")]
        public Guid OrderId { get; set; }
        
        [JsonProperty("sale_token")]
        public string SaleToken { get; set; }
        
        [JsonProperty("is_show_notification_before_add_payment")]
        public bool IsShowNotificationBeforeAddPayment { get; set; }
        
        [JsonProperty("is_add_payment_automatically")]
        public bool IsAddPaymentAutomatically { get; set; }

        public override string ToString()
        {
            return this.ToJson(Formatting.None);
        }
    }
}
