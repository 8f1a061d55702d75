/*
 * Response pairing the marketing actions applied and those still possible with the cart totals as
 * CartData and a list of recommendation strings, each read from its own key.
 */
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class CalcResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("marketing_actions_applied")]
        public ReadOnlyCollection<MarketingAction> MarketingActionsApplied { get; set; }

        [JsonProperty("possible_marketing_actions")]
        public ReadOnlyCollection<MarketingAction> PossibleMarketingActions { get; set; }

        [JsonProperty("cart")]
        public CartData Cart { get; set; }

        [JsonProperty("recommendations")]
        public ReadOnlyCollection<string> Recommendations { get; set; }
    }
}
