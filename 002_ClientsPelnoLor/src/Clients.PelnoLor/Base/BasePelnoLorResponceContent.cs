/*
 * Maps the common response fields "status", "status_code" and "message"; StatusCode is nullable,
 * so a response without that key leaves it null.
 */
using Clients.PelnoLor.Enums;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Base
{
    public class BasePelnoLorResponceContent
    {
        [JsonProperty(PropertyName = "status")]
        public ResponceStatus Status { get; set; }

        [JsonProperty(PropertyName = "status_code")]
        public ResponceStatusCode? StatusCode { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }
    }
}
