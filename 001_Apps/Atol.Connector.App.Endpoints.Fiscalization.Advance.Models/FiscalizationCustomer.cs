/*
 * Carries the customer's email into the advance receipt's JSON as "email".
 */
using Newtonsoft.Json;

namespace Atol.Connector.App.Endpoints.Fiscalization.Advance.Models
{
    public class FiscalizationCustomer
    {
        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
