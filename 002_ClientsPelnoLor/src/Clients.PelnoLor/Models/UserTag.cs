using System;
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class UserTag : BasePelnoLorModel
    {
        [JsonProperty("date")]
        public DateTimeOffset? Date { get; set; }
    }
}
