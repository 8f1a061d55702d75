/*
 * Login credentials for a store department, usable either as a JSON body through the snake_case
 * names or as a form-style string via ToString.
 */
namespace Clients.PelnoLor.RequestBody
{
    using Newtonsoft.Json;
    public class LoginRequestBody
    {
        [JsonProperty("store_department_id")]
        public string StoreDepartmentId { get; set; }

        [JsonProperty("store_department_key")]
        public string StoreDepartmentKey { get; set; }

        [JsonProperty("pin_code")]
        public string PinCode { get; set; }

        public LoginRequestBody(string storeDepartmentId, string storeDepartmentKey, string pinCode)
        {
            StoreDepartmentId = storeDepartmentId;
            StoreDepartmentKey = storeDepartmentKey;
            PinCode = pinCode;
        }

        /// <summary>
        /// Joins the same three keys with = and &amp;, so "a", "b", "c" give
        /// store_department_id=a&amp;store_department_key=b&amp;pin_code=c; values are inserted as
        /// they are, without URL encoding.
        /// </summary>
        public override string ToString()
            => $"store_department_id={StoreDepartmentId}" +
               $"&store_department_key={StoreDepartmentKey}" +
               $"&pin_code={PinCode}";
    }
}
