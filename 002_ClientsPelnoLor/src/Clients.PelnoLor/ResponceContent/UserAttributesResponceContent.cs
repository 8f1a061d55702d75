/*
 * Reads a user attribute result holding dish lists, where bonus dishes may arrive under either
 * Bonus_Dish or Bonus Dish, and BonusDish returns whichever was filled, preferring Bonus_Dish.
 * Each list entry wraps a ref type and a comma-separated ref id string, which GetSkus splits into
 * sku strings. JsonPropertyNames exposes the mapped JSON keys by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Clients.PelnoLor.Base;
using Newtonsoft.Json;
using Serilog;

namespace Clients.PelnoLor.ResponceContent
{
    public class UserAttributesResponceContent : BasePelnoLorResponceContent
    {
        [JsonProperty("result")]
        public UserAttributesResult Result { get; set; }
    }

    public class UserAttributesResult
    {
        /// <summary>
        /// Carries no JsonProperty, so JsonPropertyNames leaves it out.
        /// </summary>
        public List<UserAttributesResultValue> BonusDish => GetNewOrOld(BonusDish_New, BonusDish_Old);

        [JsonProperty("Favorite_Dish")]
        public List<UserAttributesResultValue> FavouriteDish { get; set; }

        [JsonProperty("Recommended_Dish")]
        public List<UserAttributesResultValue> RecommendedDish { get; set; }

        [JsonProperty("Bonus_Dish")]
        public List<UserAttributesResultValue> BonusDish_New { get; set; }

        [JsonProperty("Bonus Dish")]
        public List<UserAttributesResultValue> BonusDish_Old { get; set; }

        /// <summary>
        /// Gathers the PropertyName of each JsonPropertyAttribute and skips properties without one,
        /// giving Favorite_Dish, Recommended_Dish, Bonus_Dish and Bonus Dish in the order
        /// GetProperties returns, which is not guaranteed; a new array is built on every access.
        /// </summary>
        public static IReadOnlyList<string> JsonPropertyNames => typeof(UserAttributesResult).GetProperties()
            .Select(p => p.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName)
            .Where(n => !string.IsNullOrEmpty(n))
            .ToArray();

        /// <summary>
        /// Returns newDish when non-null, else oldDish, else null, so an empty new list still wins
        /// over a filled old one.
        /// </summary>
        private List<T> GetNewOrOld<T>(List<T> newDish, List<T> oldDish) where T : class
        {
            if (newDish != null)
                return newDish;

            if (oldDish != null)
                return oldDish;

            return null;
        }
    }

    public class UserAttributesResultValue
    {
        [JsonProperty("value")]
        public UserAttributesResultValueData Value { get; set; }
    }

    public class UserAttributesResultValueData 
    {
        [JsonProperty("ref_type")]
        public string RefType { get; set; }

        [JsonProperty("ref_id")]
        public string RefId { get; set; }

        public IEnumerable<string> GetSkus()
        {
            try
            {
                // A null or empty RefId returns an empty sequence rather than one empty sku.
                if (string.IsNullOrEmpty(RefId))
                    return Enumerable.Empty<string>();

                // Spaces are removed before splitting, so "A1, B2" gives "A1" and "B2", while
                // "A1,,B2" keeps an empty entry between them.
                return RefId.Replace(" ", "").Split(',').AsEnumerable();
            }
            catch (Exception ex)
            {
                // Any exception is logged through Serilog, and an empty sequence is returned in
                // place of throwing.
                Log.Error(ex, ex.Message);
                return Enumerable.Empty<string>();
            }
        }
    }
}
