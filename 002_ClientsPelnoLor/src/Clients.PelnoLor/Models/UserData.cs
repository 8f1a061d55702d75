/*
 * One user as PelnoLor's JSON returns it, with the response status and message next to the user's
 * fields.
 */
using System;
using Clients.PelnoLor.Enums;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class UserData
    {
        /// <summary>
        /// Error is the zero value, so a body without a status reads as Error.
        /// </summary>
        [JsonProperty("status")]
        public PelnoLorStatus Status { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// The JSON name identificator is read into Barcode.
        /// </summary>
        [JsonProperty("identificator")]
        public string Barcode { get; set; }

        [JsonProperty("name")]
        public string FirstName { get; set; }

        [JsonProperty("surname")]
        public string LastName { get; set; }

        [JsonProperty("middle_name")]
        public string MiddleName { get; set; }

        /// <summary>
        /// Null when the birth date is missing or null.
        /// </summary>
        [JsonProperty("birth_date")]
        public DateTime? BirthDate { get; set; }

        [JsonProperty("sex")]
        public Gender Sex { get; set; }

        [JsonProperty("balance")]
        public decimal Balance { get; set; }
    }
}
