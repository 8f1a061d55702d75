/*
 * Extends the category-create response with the category_id that the new tag belongs to.
 */
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class DepartmentsTagsCreateResponseContent : DepartmentsTagsCategoryCreateResponseContent
    {
        [JsonProperty("category_id")]
        public int CategoryId { get; set; }
    }
}
