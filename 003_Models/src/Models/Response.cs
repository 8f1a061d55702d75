/*
 * Generic envelope for the client replies: HTTP-style code, status text, typed data and, on
 * errors, a reason code, reason text and details. The processor branches on StatusCode and
 * ReasonCode.
 */
using Newtonsoft.Json;
using ZallaTix.Sdk.Models.YandexModels;

namespace ZallaTix.Sdk.Models
{
    public class Response<T> where T : class
    {
        [JsonProperty("code")]
        public int StatusCode { get; set; }

        [JsonProperty("status")]
        public string? Status { get; set; }

        [JsonProperty("data")]
        public T? Data { get; set; }

        [JsonProperty("reasonCode")] 
        public string? ReasonCode { get; set; }
        
        [JsonProperty("reason")]
        public string? Reason { get; set; }
        
        [JsonProperty("details")]
        public Details? Details { get; set; }
    }
}
