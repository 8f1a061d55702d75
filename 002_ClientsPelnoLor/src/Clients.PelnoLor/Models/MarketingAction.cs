/*
 * A marketing action as the service describes it: a status code, messages for the client and for
 * the service, a description, rewards, a string attribute map, an alias and an end date, plus
 * three optional remaining counters.
 */
using System;
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.Models
{
    public class MarketingAction : BasePelnoLorModel
    {
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("client_msg")]
        public string ClientMsg { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("service_msg")]
        public string ServiceMsg { get; set; }

        [JsonProperty("rewards")]
        public ReadOnlyCollection<Reward> Rewards { get; set; }

        [JsonProperty("attributes")]
        public ReadOnlyDictionary<string, string> Attributes { get; set; }

        [JsonProperty("alias")]
        public string Alias { get; set; }

        [JsonProperty("till_date")]
        public DateTimeOffset TillDate { get; set; }

        /// <summary>
        /// The three remaining values are nullable, so a missing or null key leaves them null
        /// instead of zero, letting callers tell an absent value from zero.
        /// </summary>
        [JsonProperty("remaining_count")]
        public decimal? RemainingCount { get; set; }

        [JsonProperty("remaining_quantity")]
        public decimal? RemainingQuantity { get; set; }

        [JsonProperty("remaining_discount")]
        public decimal? RemainingDiscount { get; set; }
    }
}
