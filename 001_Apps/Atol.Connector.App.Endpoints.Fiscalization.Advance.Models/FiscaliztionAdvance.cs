using System.Collections.Generic;
using Newtonsoft.Json;

namespace Atol.Connector.App.Endpoints.Fiscalization.Advance.Models
{
    /// <summary>A receipt of an advance payment for the Atol connector to fiscalize.</summary>
    public class FiscaliztionAdvance
    {
        [JsonProperty("source")]
        public string Source { get; set; }

        /// <summary>Identifies the receipt: the connector fiscalizes each one once.</summary>
        [JsonProperty("external_id")]
        public string ExternalId { get; set; }

        [JsonProperty("order")]
        public FiscalizationOrder Order { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        [JsonProperty("customer")]
        public FiscalizationCustomer Customer { get; set; }

        [JsonProperty("store_department_id")]
        public string StoreDepartmentId { get; set; }

        [JsonProperty("vat_groups")]
        public List<VatGroup> VatGroups { get; set; }
    }
}
