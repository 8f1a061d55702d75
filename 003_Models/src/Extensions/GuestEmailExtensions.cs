/*
 * Stores and reads a guest email per order in a LazyCache IAppCache, keyed by the order's Id
 * followed by a fixed suffix, so the same cache instance must be passed to both methods.
 */
using LazyCache;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace ZallaTix.Sdk.Extensions
{
    public static class GuestEmailExtensions
    {
        private static string ZallaTixGuestEmailDataKey(IOrder order)
        {
            return $"{order.Id}:ZallaTixGuestEmail";
        }

        /// <summary>
        /// Сохранить email гостя в кэш.
        /// </summary>
        public static void SaveGuestEmail(this IOrder order, string email, IAppCache appCache)
        {
            appCache.Add(ZallaTixGuestEmailDataKey(order), email);
        }

        /// <summary>
        /// Получить email гостя из кэша.
        /// </summary>
        public static string GetGuestEmail(this IOrder order, IAppCache appCache)
        {
            var email = appCache.Get<string>(ZallaTixGuestEmailDataKey(order));
            // A missing entry, an empty string or whitespace all come back as null, so callers
            // need only a null check.
            return string.IsNullOrWhiteSpace(email) ? null : email;
        }
    }
}
