using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class Reward
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("amount")]
        public decimal Amount { get; set; }
    }
}
