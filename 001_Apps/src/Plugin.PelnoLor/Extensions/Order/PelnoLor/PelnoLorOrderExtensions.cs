/*
 * Keeps the PelnoLor state of an order as JSON in its external data and sends a closed order to
 * PelnoLor as a purchase. Each setter writes through TrySetExternalData and then returns the order
 * as iikoFront has it after the write, so callers go on with the returned order, not the one they
 * passed in. SendToPelnoLor checks the sent flag first and sets it only on success;
 * DeleteFromPelnoLor clears it once PelnoLor deletes the purchase, so the order can be sent again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clients.PelnoLor.Enums;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Models;
using Clients.PelnoLor.Params;
using Clients.PelnoLor.ResponceContent;
using Ninject;
using Plugin.PelnoLor.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using ZallaTix.Sdk.Services;

namespace Plugin.PelnoLor.App.Extensions.Order.PelnoLor
{
    /// <summary>
    /// The PelnoLor data of an order: the checked-in guest, the purchase attributes, the calc, and the purchase itself.
    /// </summary>
    public static class PelnoLorOrderExtensions
    {
        /// <summary>
        /// Each value is stored as JSON under its key; an empty string means a cleared value, which
        /// GetExternalData reads back as the type's default.
        /// </summary>
        private const string CheckinDataKey = "PelnoLorCheckinData";
        private const string CheckInByHandKey = "PelnoLorCheckInByHand";
        private const string AttributesKey = "PelnoLorAttributes";
        private const string SendedKey = "PelnoLorSended";
        private const string CalcDataKey = "PelnoLorCalcData";

        /// <summary>
        /// Null where no guest is checked in, since a missing or cleared key reads as the default
        /// of CheckinData.
        /// </summary>
        public static CheckinData GetCheckinData(this IOrder order, IOperationService operationService = null) =>
            order.GetExternalData<CheckinData>(CheckinDataKey, operationService);

        /// <summary>Checks the guest in to the order; <paramref name="barcode"/> is the code that was scanned for it.</summary>
        public static IOrder SetCheckinData(this IOrder order, CheckinData checkinData, IOperationService operationService, string barcode = null)
        {
            // Writes the barcode onto the object passed in, so the caller's CheckinData changes
            // too; with no barcode the stored one is null.
            checkinData.Barcode = barcode;
            order.TrySetExternalData(CheckinDataKey, checkinData, operationService);
            return order.GetCurrentVersion(operationService);
        }

        public static IOrder ClearCheckinData(this IOrder order, IOperationService operationService = null)
        {
            // The explicit type argument lets null be passed; TrySetExternalData stores it as an
            // empty string, which clears the key.
            order.TrySetExternalData<CheckinData>(CheckinDataKey, null, operationService);
            // Clearing the guest also resets the typed-in flag, on the order as re-read after the
            // first write.
            order.GetCurrentVersion(operationService).TrySetExternalData(CheckInByHandKey, false, operationService);
            return order.GetCurrentVersion(operationService);
        }

        /// <summary>Marks whether the cashier typed the guest in rather than scanning a code.</summary>
        public static IOrder SetCheckInByHand(this IOrder order, bool checkInByHand, IOperationService operationService)
        {
            order.TrySetExternalData(CheckInByHandKey, checkInByHand, operationService);
            return order.GetCurrentVersion(operationService);
        }

        /// <summary>The attributes of the purchase that PelnoLor gets with the order.</summary>
        public static PurchaseAttributes GetOrderAttributes(this IOrder order, IOperationService operationService = null)
        {
            // Falls back to the plugin's own operation service, as GetExternalData and
            // TrySetExternalData do.
            operationService ??= PluginContext.Operations;
            var cashier = operationService.GetCurrentUser();
            var terminal = operationService.GetHostTerminal();
            // Read as a raw string, not as JSON; empty or whitespace becomes a null ReadyToYA.
            var readyToYandexPay = operationService.TryGetOrderExternalDataByKey(order, PriroTiaService.UsePriroTiaAttributeKey);
            return new PurchaseAttributes
            {
                PaymentType = string.Join(",", order.Payments.Select(payment => payment.Type.Name).Distinct()),
                DeliveryType = order is IDeliveryOrder ? "delivery" : "hall",
                OpenDateTime = order.OpenTime,
                CloseDateTime = order.CloseTime,
                CashierId = cashier?.Id,
                CashierName = cashier?.Name,
                WaiterId = order.Waiter?.Id,
                CheckInByHand = order.GetExternalData<bool>(CheckInByHandKey, operationService),
                IikoRestaurantAddress = PluginContext.Config?.PointOfSaleAddress,
                IikoTerminalId = terminal.Id,
                IikoTerminalName = terminal.Name,
                ReadyToYA = string.IsNullOrWhiteSpace(readyToYandexPay) ? null : readyToYandexPay
            };
        }

        /// <summary>
        /// SendToPelnoLor reads the stored Source before calling this, so the Source survives each
        /// rebuild of the attributes.
        /// </summary>
        public static IOrder SetPelnoLorAttributes(this IOrder order, PurchaseAttributes attributes, IOperationService operationService = null)
        {
            order.TrySetExternalData(AttributesKey, attributes, operationService);
            return order.GetCurrentVersion(operationService);
        }

        /// <summary>The calc of PelnoLor made for the order on the payment screen.</summary>
        public static CalcResponceContent GetMarketingActionCalcData(this IOrder order) => order.GetExternalData<CalcResponceContent>(CalcDataKey);

        /// <summary>
        /// Null clears the calc; ShowRetryCalcIfError does this before asking again, so a failed
        /// calc leaves no old discount for AddPelnoLorDiscount to sum.
        /// </summary>
        public static IOrder SetMarketingActionCalcData(this IOrder order, CalcResponceContent calc, IOperationService operationService = null)
        {
            order.TrySetExternalData(CalcDataKey, calc, operationService);
            return order.GetCurrentVersion(operationService);
        }

        /// <summary>
        /// False for an order never sent, since an absent key reads as default(bool).
        /// </summary>
        public static bool IsSendedToPelnoLor(this IOrder order) => order.GetExternalData<bool>(SendedKey);

        public static IOrder AsUnsendedToPelnoLor(this IOrder order, IOperationService operationService = null)
        {
            order.TrySetExternalData(SendedKey, false, operationService);
            return order.GetCurrentVersion(operationService);
        }

        /// <summary>The dishes of the order as PelnoLor counts them.</summary>
        public static List<Product> GetPelnoLorProducts(this IOrder order) =>
            order.Items.OfType<IOrderCookingItem>()
                .Where(item => item.Amount > 0)
                .Select((item, index) => new Product
                {
                    Id = index + 1,
                    Sku = item.Product.Id.ToString(),
                    Price = item.Price,
                    Quantity = item.Amount
                })
                .ToList();

        /// <summary>The purchase of a closed order in PelnoLor: its dishes, sums, attributes and checked-in guest.</summary>
        public static void SendToPelnoLor(this IOrder order)
        {
            // An order already sent is skipped, so repeated calls for the same closed order make
            // one purchase.
            if (order.IsSendedToPelnoLor())
                return;

            var attributes = order.GetOrderAttributes();
            // GetOrderAttributes leaves Source unset, so it is carried over from the attributes
            // stored earlier; null where none were stored.
            attributes.Source = order.GetExternalData<PurchaseAttributes>(AttributesKey)?.Source;
            order = order.SetPelnoLorAttributes(attributes);
            // Null where the discount payment type is not set up; no payment's type id then equals
            // it and the Discount sent is 0. With discount payments of 150 and 50 it is 200.
            var discountTypeId = PluginContext.Operations.GetPelnoLorDiscountPaymentType()?.Id;
            var phone = order.GetCheckinData()?.UserPhone;
            var requestParams = new Dictionary<CreatePurchaseParam, object>
            {
                { CreatePurchaseParam.OrderNum, order.Id.ToString() },
                { CreatePurchaseParam.Items, order.GetPelnoLorProducts() },
                { CreatePurchaseParam.PaymentType, attributes.PaymentType },
                { CreatePurchaseParam.Discount, order.Payments.Where(p => p.Type.Id == discountTypeId).Sum(p => p.Sum) },
                { CreatePurchaseParam.Promocodes, order.GetPromocodeData() },
                { CreatePurchaseParam.Attributes, attributes }
            };

            // Without a phone the guest pair is the default KeyValuePair, whose value is null.
            var response = PluginContext.Kernel.Get<IPurchaseClient>().CreatePurchase(requestParams,
                string.IsNullOrWhiteSpace(phone) ? default : new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, phone));

            // The sent flag is set only when PelnoLor answers Ok; on any failure it stays unset
            // and the next call tries again.
            if (response.IsSuccessful && response.Data?.Status == ResponceStatus.Ok)
            {
                order.TrySetExternalData(SendedKey, true);
                Log.Information("Order {Number}:{Id} sent to PelnoLor as purchase {PurchaseId}", order.Number, order.Id, response.Data.Purchase?.Id);
            }
            else
            {
                Log.Error("Order {Number}:{Id} was not sent to PelnoLor: {ErrorMessage}", order.Number, order.Id,
                    response.Data?.Message ?? response.ErrorMessage);
            }
        }

        /// <summary>Deletes the purchase of the order from PelnoLor.</summary>
        public static void DeleteFromPelnoLor(this IOrder order)
        {
            // The order id is the same string sent as OrderNum in SendToPelnoLor.
            var response = PluginContext.Kernel.Get<IPurchaseClient>().DeletePurchase(order.Id.ToString());
            if (response.IsSuccessful && response.Data?.Status == ResponceStatus.Ok)
            {
                // Clearing the flag lets SendToPelnoLor send this order again; on failure the flag
                // is left as it was.
                order.TrySetExternalData(SendedKey, false);
                Log.Information("Order {Number}:{Id} deleted from PelnoLor", order.Number, order.Id);
            }
            else
            {
                Log.Warning("Order {Number}:{Id} was not deleted from PelnoLor: {ErrorMessage}", order.Number, order.Id,
                    response.Data?.Message ?? response.ErrorMessage);
            }
        }
    }
}
