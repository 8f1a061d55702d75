using System;
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.PelnoLor.App.Extensions.Order.Mts
{
    /// <summary>
    /// The MTS offers of an order: the MTS Premium client who shows the subscription, and the gift of the MTS cashback.
    /// </summary>
    public static class MtsOrderExtensions
    {
        private const string PremiumClientIdKey = "MtsPremiumClientId";
        private const string CashbackGiftIdKey = "MtsCashbackGiftId";

        public static Guid? GetPremiumClientId(this IOrder order) => order.GetExternalData<Guid?>(PremiumClientIdKey);

        public static IOrder SetPremiumClientId(this IOrder order, Guid? clientId, IOperationService operationService = null)
        {
            order.TrySetExternalData(PremiumClientIdKey, clientId, operationService);
            return order.GetCurrentVersion(operationService);
        }

        /// <summary>The product that the MTS cashback gives as a gift.</summary>
        public static Guid? GetCashbackGiftId(this IOrder order) => order.GetExternalData<Guid?>(CashbackGiftIdKey);

        public static IOrder SetCashbackGiftId(this IOrder order, Guid? productId, IOperationService operationService = null)
        {
            order.TrySetExternalData(CashbackGiftIdKey, productId, operationService);
            return order.GetCurrentVersion(operationService);
        }

        /// <summary>Whether the gift of the MTS cashback is among the dishes of the order.</summary>
        public static bool CashbackGiftAdded(this IOrder order)
        {
            var giftId = order.GetCashbackGiftId();
            return giftId != null && order.Items.OfType<IOrderCookingItem>().Any(item => item.Product?.Id == giftId);
        }
    }
}
