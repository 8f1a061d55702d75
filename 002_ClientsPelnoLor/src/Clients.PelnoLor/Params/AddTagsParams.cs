/*
 * Parameters for adding tags: an optional cashier id and name plus the store department id, held
 * as a string.
 */
using System;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Params
{
    public class AddTagsParams
    {
        [JsonProperty("cashier_id")]
        public Guid? CashierId { get; set; }

        [JsonProperty("cashier_name")]
        public string CashierName { get; set; }

        [JsonProperty("store_department_id")]
        public string StoreDepartmentId { get; set; }
    }
}
