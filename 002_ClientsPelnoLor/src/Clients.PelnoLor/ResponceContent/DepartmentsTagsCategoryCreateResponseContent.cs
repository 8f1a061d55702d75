/*
 * Response to creating a tag category, returning its id and name; the tag-create response extends
 * it.
 */
using Clients.PelnoLor.Base;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class DepartmentsTagsCategoryCreateResponseContent : BasePelnoLorResponceContent
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
