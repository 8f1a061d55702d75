/*
 * Paged response: the data key holds one page of TagCategory items, while page, per_page,
 * last_page and total show where that page sits in the full list.
 */
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class CategoryTagsResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("last_page")]
        public int LastPage { get; set; }

        [JsonProperty("per_page")]
        public int PerPage { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("data")]
        public ReadOnlyCollection<TagCategory> Data { get; set; }
    }
}
