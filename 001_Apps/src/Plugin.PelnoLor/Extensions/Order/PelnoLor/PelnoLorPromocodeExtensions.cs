/*
 * Stores an order's promocode and its PelnoLor status as JSON in the order's external data. Each
 * setter returns the order re-read from iikoFront, so chained calls see the new values, and a
 * failed write is only logged.
 */
using Plugin.PelnoLor.App.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.PelnoLor.App.Extensions.Order.PelnoLor
{
    /// <summary>The promocode entered for an order, and whether PelnoLor applies it.</summary>
    public static class PelnoLorPromocodeExtensions
    {
        private const string PromocodeKey = "PelnoLorPromocode";
        private const string PromocodeStatusKey = "PelnoLorPromocodeStatus";

        public static string GetPromocodeData(this IOrder order) => order.GetExternalData<string>(PromocodeKey);

        public static IOrder SetPromocodeData(this IOrder order, string promocode, IOperationService operationService = null)
        {
            order.TrySetExternalData(PromocodeKey, promocode, operationService);
            return order.GetCurrentVersion(operationService);
        }

        /// <summary>
        /// An order with no status stored yields default(PromocodeStatus).
        /// </summary>
        public static PromocodeHelper.PromocodeStatus GetPromocodeStatus(this IOrder order) =>
            order.GetExternalData<PromocodeHelper.PromocodeStatus>(PromocodeStatusKey);

        public static IOrder SetPromocodeStatus(this IOrder order, PromocodeHelper.PromocodeStatus status, IOperationService operationService = null)
        {
            order.TrySetExternalData(PromocodeStatusKey, status, operationService);
            return order.GetCurrentVersion(operationService);
        }

        public static IOrder ClearPromocodeData(this IOrder order, IOperationService operationService = null)
        {
            // A null value is saved as an empty string, which GetPromocodeData then reads back as
            // null.
            order.TrySetExternalData<string>(PromocodeKey, null, operationService);
            // The status is reset to Default rather than cleared.
            order.TrySetExternalData(PromocodeStatusKey, PromocodeHelper.PromocodeStatus.Default, operationService);
            // The order is re-read once, after both writes.
            return order.GetCurrentVersion(operationService);
        }
    }
}
