/*
 * JSON model of a monetary total with string amounts; Order's constructor sets only Amount,
 * leaving the rest null.
 */
using Newtonsoft.Json;

namespace ZallaTix.Sdk.Models.YandexModels
{
    public class Total
    {
        [JsonProperty("amount")]
        public string Amount { get; set; }

        [JsonProperty("externalAmount")]
        public string ExternalAmount { get; set; }

        [JsonProperty("pointsAmount")]
        public string PointsAmount { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
    }
}
