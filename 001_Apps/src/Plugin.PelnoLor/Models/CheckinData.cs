using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Plugin.PelnoLor.App.Models
{
    /// <summary>
    /// The PelnoLor guest checked in to an order.
    /// </summary>
    public class CheckinData
    {
        /// <summary>The guest's id in PelnoLor.</summary>
        [JsonProperty("origin_id")]
        public string OriginId { get; set; }

        [JsonProperty("user_phone")]
        public string UserPhone { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("balance")]
        public decimal Balance { get; set; }

        /// <summary>The code scanned to check the guest in; none when the cashier typed the guest in.</summary>
        [JsonProperty("barcode")]
        public string Barcode { get; set; }

        public static CheckinData Parse(UserData userData) => new CheckinData
        {
            OriginId = userData.Id,
            UserPhone = userData.Phone,
            FirstName = userData.FirstName,
            LastName = userData.LastName,
            Balance = userData.Balance,
            Barcode = userData.Barcode
        };
    }
}
