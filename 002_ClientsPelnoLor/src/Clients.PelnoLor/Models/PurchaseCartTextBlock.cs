using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class PurchaseCartTextBlock
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }
}
