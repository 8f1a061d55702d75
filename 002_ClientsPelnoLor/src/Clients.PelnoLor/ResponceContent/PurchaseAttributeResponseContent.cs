/*
 * Response listing PurchaseAttributeData definitions under the attributes key.
 */
using System.Collections.Generic;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class PurchaseAttributeResponseContent : BasePelnoLorResponceContent
    {
        [JsonProperty(PropertyName = "attributes")]
        public ICollection<PurchaseAttributeData> Attributes { get; set; }
    }
}
