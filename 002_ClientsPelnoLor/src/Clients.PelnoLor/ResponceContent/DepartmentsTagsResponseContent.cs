/*
 * Response holding a flat list of DepartmentsTag items under the tags key.
 */
using System.Collections.Generic;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class DepartmentsTagsResponseContent : BasePelnoLorResponceContent
    {
        [JsonProperty("tags")]
        public ICollection<DepartmentsTag> Tags { get; set; }
    }
}
