/*
 * Response carrying a single SMS code string from sms_code.
 */
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class SmsCodeResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("sms_code")]
        public string SmsCode { get; set; }
    }
}
