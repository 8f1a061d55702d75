using System;
using System.Collections.Generic;
using System.Linq;
using Clients.PelnoLor.Enums;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Params;
using Ninject;
using Plugin.PelnoLor.App.Extensions.Order.Mts;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.PelnoLor.App.Extensions.Order.PelnoLor
{
    /// <summary>
    /// The calc of PelnoLor on the payment screen: the discount of the guest's marketing actions and promocode, taken as a
    /// payment of the PelnoLor discount type.
    /// </summary>
    public static class PelnoLorCalcExtensions
    {
        /// <summary>Asks PelnoLor for the calc of the order and keeps it on the order; false where PelnoLor gave none.</summary>
        public static bool CalcPelnoLor(this IOrder order, IOperationService operationService)
        {
            // With no checked-in guest the phone is null, and the default pair is passed in place
            // of a user id.
            var phone = order.GetCheckinData(operationService)?.UserPhone;
            var promocode = order.GetPromocodeData();
            // Items hold only cooking items with a positive amount, numbered from 1 after that
            // filter. For example, amounts 2, 0 and 1 give ids 1 and 2.
            var requestParams = new Dictionary<CalcParam, object>
            {
                { CalcParam.Items, order.GetPelnoLorProducts() },
                { CalcParam.Promocodes, string.IsNullOrWhiteSpace(promocode) ? null : promocode },
                { CalcParam.Premium, order.GetPremiumClientId() }
            };
            var response = PluginContext.Kernel.Get<IPurchaseClient>().Calc(requestParams,
                string.IsNullOrWhiteSpace(phone) ? default : new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, phone));
            // A transport failure and a non-Ok status both count as failure. PelnoLor's own
            // message is logged in preference to the transport error.
            if (!response.IsSuccessful || response.Data?.Status != ResponceStatus.Ok)
            {
                Log.Warning("Calc of order {Number} failed: {ErrorMessage}", order.Number, response.Data?.Message ?? response.ErrorMessage);
                return false;
            }

            order.SetMarketingActionCalcData(response.Data, operationService);
            return true;
        }

        /// <summary>
        /// Makes the calc of the order, asking the cashier to try again while it fails;
        /// InvalidOperationException where the cashier goes on without it.
        /// </summary>
        public static void ShowRetryCalcIfError(this IViewManager viewManager, IOperationService operationService, IOrder order)
        {
            // The old calc is cleared first, so a failed or declined calc leaves no stale discount
            // behind. AddPelnoLorDiscount then sums 0 and only removes earlier discount payments.
            order = order.SetMarketingActionCalcData(null, operationService);
            while (!order.CalcPelnoLor(operationService))
            {
                if (!viewManager.ShowYesNoPopup("PelnoLor", "Не удалось рассчитать скидки PelnoLor. Повторить?"))
                    throw new InvalidOperationException($"Order {order.Number} goes on without the calc of PelnoLor");
            }
        }

        /// <summary>Adds the discount of the order's calc as a payment of the PelnoLor discount type, in place of the last one.</summary>
        public static void AddPelnoLorDiscount(this IOrder order, IOperationService operationService)
        {
            // A missing calc, cart or position list gives a discount of 0.
            var discount = order.GetMarketingActionCalcData()?.Cart?.Positions?.Sum(position => position.Discount) ?? 0;
            var paymentType = operationService.GetPelnoLorDiscountPaymentType()
                              ?? throw new InvalidOperationException("The PelnoLor discount payment type is not set up");
            // Payments are read from the current version, because the order passed in may predate
            // the calc that was just stored.
            order = order.GetCurrentVersion(operationService);
            var session = operationService.CreateEditSession();
            // Every earlier payment of this type is removed first, so coming back to the payment
            // screen replaces the discount instead of stacking it.
            foreach (var payment in order.Payments.Where(payment => payment.Type.Id == paymentType.Id))
                session.DeleteExternalPaymentItem(payment, order);
            // The discount is capped at the order sum: 700 off a ResultSum of 500 adds 500. A zero
            // or negative discount adds nothing, but the removals are still submitted.
            if (discount > 0)
                session.AddExternalPaymentItem(Math.Min(discount, order.ResultSum), false, new ExternalPaymentItemAdditionalData(), null, paymentType, order);
            session.SubmitChanges(operationService);
            Log.Information("Order {Number}: PelnoLor discount {Discount}", order.Number, discount);
        }
    }
}
