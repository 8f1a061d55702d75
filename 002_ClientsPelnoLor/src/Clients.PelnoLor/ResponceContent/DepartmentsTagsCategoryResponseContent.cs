/*
 * Response listing department tag categories, each with its nested tags, under the categories key.
 */
using System.Collections.Generic;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class DepartmentsTagsCategoryResponseContent : BasePelnoLorResponceContent
    {
        [JsonProperty("categories")]
        public ICollection<DepartmentsCategory> Categories { get; set; }
    }
}
