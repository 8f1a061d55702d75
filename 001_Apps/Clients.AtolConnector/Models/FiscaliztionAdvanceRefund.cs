using System;
using Newtonsoft.Json;

namespace Clients.AtolConnector.Models
{
    /// <summary>The refund of the receipt fiscalized for an order.</summary>
    public class FiscaliztionAdvanceRefund
    {
        public FiscaliztionAdvanceRefund(Guid orderId)
        {
            ExternalId = $"ORDER-{orderId}";
        }

        [JsonProperty("external_id")]
        public string ExternalId { get; set; }
    }
}
