/*
 * Event payload pairing an order id with its payment failure code.
 */
using System;

namespace ZallaTix.Sdk.Models.Events
{
    public class YandexQuickPayFailedPaymentEvent
    {
        public string FailedReasonCode { get; set; }

        public Guid OrderId { get; set; }
    }
}
