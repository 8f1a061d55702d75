/*
 * Login result carrying the issued token string and an enabled flag.
 */
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class LoginResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
