using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class TagCategory : BasePelnoLorModel
    {
        [JsonProperty("parent_id")]
        public string ParentId { get; set; }
    }
}
