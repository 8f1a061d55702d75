using Newtonsoft.Json;

namespace Atol.Connector.App.Endpoints.Fiscalization.Advance.Models
{
    /// <summary>The sum of the items with one VAT rate, and its VAT.</summary>
    public class VatGroup
    {
        [JsonProperty("vat_percent")]
        public int? VatPercent { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("vat_sum")]
        public decimal VatSum { get; set; }
    }
}
