/*
 * JSON model of an item quantity; count, available and label are all strings.
 */
using Newtonsoft.Json;

namespace ZallaTix.Sdk.Models.YandexModels
{
    public class Quantity
    {
        [JsonProperty("count")]
        public string Count { get; set; }

        [JsonProperty("available")]
        public string Available { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
    }
}
