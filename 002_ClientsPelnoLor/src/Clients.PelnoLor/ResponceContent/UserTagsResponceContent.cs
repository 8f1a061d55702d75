/*
 * Response listing UserTag events under the events key.
 */
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class UserTagsResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("events")]
        public ReadOnlyCollection<UserTag> Events { get; set; }        
    }
}
