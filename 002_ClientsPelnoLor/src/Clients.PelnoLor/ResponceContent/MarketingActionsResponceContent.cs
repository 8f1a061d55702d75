/*
 * Response listing MarketingAction entries under marketing_actions, the same element type used by
 * the balance and calc responses.
 */
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class MarketingActionsResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("marketing_actions")]
        public ReadOnlyCollection<MarketingAction> MarketingActions { get; set; }
    }
}
