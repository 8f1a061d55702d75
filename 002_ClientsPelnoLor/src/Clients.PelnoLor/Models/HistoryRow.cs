/*
 * One history row: what happened and when, whether it completed, the points earned and debited,
 * and the order number, price and department it belongs to.
 */
using System;
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class HistoryRow : BasePelnoLorModel
    {
        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// Parsed as DateTimeOffset, so any offset given in action_date is kept with the value
        /// rather than dropped.
        /// </summary>
        [JsonProperty("action_date")]
        public DateTimeOffset ActionDate { get; set; }

        [JsonProperty("is_completed")]
        public bool IsCompleted { get; set; }

        [JsonProperty("points_delta")]
        public int PointsDelta { get; set; }

        [JsonProperty("order_num")]
        public string OrderNum { get; set; }

        [JsonProperty("price")]
        public decimal Price { get; set; }

        [JsonProperty("debited_points_delta")]
        public int DebitedPointsDelta { get; set; }

        [JsonProperty("store_department_id")]
        public int StoreDepartmentId { get; set; }
    }
}
