using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugin.PelnoLor.App.Models.Bravanex
{
    /// <summary>
    /// The order as the Bravanex app shows it to the guest: its items, sums, the checked-in guest and the discount of PelnoLor.
    /// </summary>
    public class BravanexOrderHandler
    {
        [JsonProperty("order_id")]
        public Guid OrderId { get; set; }

        [JsonProperty("number")]
        public int Number { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("items")]
        public List<BravanexOrderItem> Items { get; set; } = new List<BravanexOrderItem>();

        [JsonProperty("result_sum")]
        public decimal ResultSum { get; set; }

        [JsonProperty("discount")]
        public decimal Discount { get; set; }

        [JsonProperty("guest_name")]
        public string GuestName { get; set; }

        [JsonProperty("guest_phone")]
        public string GuestPhone { get; set; }

        [JsonProperty("guest_balance")]
        public decimal? GuestBalance { get; set; }
    }
}
