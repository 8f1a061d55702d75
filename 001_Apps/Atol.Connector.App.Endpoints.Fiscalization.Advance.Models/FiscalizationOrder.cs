/*
 * Carries the order's number and date into the advance receipt's JSON as "number" and "date".
 */
using System;
using Newtonsoft.Json;

namespace Atol.Connector.App.Endpoints.Fiscalization.Advance.Models
{
    public class FiscalizationOrder
    {
        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("date")]
        public DateTime Date { get; set; }
    }
}
