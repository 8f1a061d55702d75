using Clients.PelnoLor.Interfaces;
using Newtonsoft.Json;

namespace Plugin.PelnoLor.App.Helpers.Config
{
    /// <summary>
    /// Where the PelnoLor loyalty service is and how this store department logs in to it.
    /// </summary>
    public class PelnoLorConfig : IPelnoLorConfig
    {
        [JsonProperty("server")]
        public string Server { get; set; }

        [JsonProperty("store_department_id")]
        public string StoreDepartmentId { get; set; }

        [JsonProperty("store_department_key")]
        public string StoreDepartmentKey { get; set; }

        [JsonProperty("pin_code")]
        public string PinCode { get; set; }
    }
}
