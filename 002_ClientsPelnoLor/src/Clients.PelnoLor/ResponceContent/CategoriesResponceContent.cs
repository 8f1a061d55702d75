/*
 * Response whose data key holds a list of TagCategory items.
 */
using System.Collections.ObjectModel;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;

namespace Clients.PelnoLor.ResponceContent
{
    public class CategoriesResponceContent : BasePelnoLorResponceContent
    {
         [JsonProperty("data")]
        public ReadOnlyCollection<TagCategory> Data { get; set; }
    }
}
