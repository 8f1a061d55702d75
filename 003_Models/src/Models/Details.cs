/*
 * Holds the optional details block of a service response: a description and untyped params.
 */
using Newtonsoft.Json;
using ZallaTix.Sdk.Enums;

namespace ZallaTix.Sdk.Models
{
    public class Details
    {
        [JsonProperty("description")]
        public string? Description { get; set; }

        [JsonProperty("params")]
        public object? Params {  get; set; }
    }
}
