/*
 * Response listing Promocode records, each with its group and marketing actions, under the
 * promocodes key.
 */
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class PromocodesResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("promocodes")]
        public ReadOnlyCollection<Promocode> Promocodes { get; set; }
    }
}
