/*
 * Response reporting through created whether the tags were added.
 */
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class DepartmentsTagsAddResponseContent : BasePelnoLorResponceContent
    {
        [JsonProperty("created")]
        public bool Created { get; set; }
    }
}
