/*
 * Response carrying marketing action info, read from marketing_actions_info, on top of
 * BasePelnoLorResponceContent.
 */
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class ActionsBalanceResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("marketing_actions_info")]
        public ReadOnlyCollection<MarketingAction> MarketingActionInfo { get; set; }
    }
}
