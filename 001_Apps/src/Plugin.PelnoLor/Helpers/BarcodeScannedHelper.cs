/*
 * Routes a barcode scanned while an order is edited to the first meaning that matches, and records
 * the outcome on the order. MTS and promocode handlers compute a PromocodeStatus that is saved in
 * the order's external data. Phone, card and quick check-in codes go through CheckIn, which
 * fetches the PelnoLor guest, stores that guest on the order and opens the guest info window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Clients.PelnoLor.Enums;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Params;
using Ninject;
using Plugin.PelnoLor.App.Extensions.Order.Mts;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Validators;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.PelnoLor.App.Helpers
{
    /// <summary>
    /// What a barcode scanned while an order is edited means to the plugin: a quick check-in, an MTS Premium link, an MTS
    /// cashback code, a guest's phone or card, or a promocode.
    /// </summary>
    public static class BarcodeScannedHelper
    {
        /// <summary>Takes the barcode where it means something to the plugin; false leaves it to iikoFront.</summary>
        public static bool OnBarcodeScanned(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            // The checks run in this order, and the first validator that accepts the barcode
            // decides its meaning, so a code that several validators accept is handled by the
            // earliest.
            if (new QuickCheckinValidator().Validate(barcode).IsValid)
                return QuickCheckinHelper.ScanAndNavigate(barcode, order, operationService, viewManager);
            if (new BonusLinkValidator().Validate(barcode).IsValid)
            {
                // The status is saved on the order whatever it is, and the barcode counts as taken
                // even where the pass is refused.
                order.SetPromocodeStatus(OnBonusLinkScanned(barcode, order, operationService, viewManager), operationService);
                return true;
            }

            // The barcode is taken unless the gift is unknown or MTS cashback is off; the handler
            // has already saved the status on the order.
            if (new CashbackBarcodeValidator().Validate(barcode).IsValid)
                return OnCashbackBarcodeScanned(barcode, order, operationService, viewManager) != PromocodeHelper.PromocodeStatus.MtsCashBackNotFound;
            if (new PhoneValidator().Validate(barcode).IsValid)
                return OnPhoneCheckInScanned(barcode, order, operationService, viewManager);
            if (new CardNumberValidator().Validate(barcode).IsValid)
                return OnCardCheckInScanned(barcode, order, operationService, viewManager);
            if (new ActionSelectPromocodeValidator().Validate(barcode).IsValid)
                return OnPromocodeScanned(barcode, order, operationService, viewManager) != PromocodeHelper.PromocodeStatus.NotFound;
            return false;
        }

        /// <summary>An MTS Premium link: the client's id in it is applied through the MTS Premium calc of PelnoLor.</summary>
        public static PromocodeHelper.PromocodeStatus OnBonusLinkScanned(string link, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            if (!PluginContext.Config.EnabledMtsPremium)
                return PromocodeHelper.PromocodeStatus.MtsPassNotAvailable;
            // The link is lowercased first so that an upper-case id still matches; Guid.Parse
            // throws FormatException where the link holds no id.
            var clientId = Guid.Parse(Regex.Match(link.ToLower(), @"[a-z0-9]{8}-([a-z0-9]{4}-){3}[a-z0-9]{12}").Value);
            var response = PluginContext.Kernel.Get<IPromocodeClient>().SearchPromocodeMtsPremium(new Dictionary<CalcParam, object>
            {
                { CalcParam.Items, order.GetPelnoLorProducts() },
                { CalcParam.Premium, clientId }
            });
            // A failed call or a non-Ok answer means the pass cannot be used now; a valid answer
            // with no marketing action applied means the pass is inactive.
            if (!response.IsSuccessful || response.Data?.Status != ResponceStatus.Ok)
                return PromocodeHelper.PromocodeStatus.MtsPassNotAvailable;
            if (response.Data.MarketingActionsApplied?.Any() != true)
                return PromocodeHelper.PromocodeStatus.MtsPassInactive;
            // Only an applied pass stores the client id on the order.
            order.SetPremiumClientId(clientId, operationService);
            return PromocodeHelper.PromocodeStatus.Applied;
        }

        /// <summary>An MTS cashback code, "@GIFT_PRODUCT_ID&amp;…": the gift it names, where iikoFront sells it.</summary>
        public static PromocodeHelper.PromocodeStatus OnCashbackBarcodeScanned(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            // Newlines and '@' are removed, and the text before the first '&' is the gift id, so
            // "@id&rest" gives "id". Guid.Parse throws FormatException where that text is not a
            // Guid.
            var giftId = Guid.Parse(barcode.Replace("\n", string.Empty).Replace("@", string.Empty).Split('&')[0]);
            var gift = operationService.TryGetProductById(giftId);
            // Disabled cashback and an unknown product both give MtsCashBackNotFound; a known but
            // inactive product gives MtsCashBackNotAvailable.
            var status = !PluginContext.Config.EnabledMtsCashback || gift == null
                ? PromocodeHelper.PromocodeStatus.MtsCashBackNotFound
                : gift.IsActive ? PromocodeHelper.PromocodeStatus.Applied : PromocodeHelper.PromocodeStatus.MtsCashBackNotAvailable;
            if (status == PromocodeHelper.PromocodeStatus.Applied)
                order.SetCashbackGiftId(giftId, operationService);
            // The status is saved for every outcome, including not-found.
            order.SetPromocodeStatus(status, operationService);
            return status;
        }

        public static bool OnPhoneCheckInScanned(string phone, IOrder order, IOperationService operationService, IViewManager viewManager) =>
            CheckIn(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, phone.Replace("+", string.Empty)), phone, order, operationService, viewManager);

        public static bool OnCardCheckInScanned(string card, IOrder order, IOperationService operationService, IViewManager viewManager) =>
            CheckIn(new KeyValuePair<UserIdParam, object>(UserIdParam.Barcode, card), card, order, operationService, viewManager);

        /// <summary>Checks the guest of the id in to the order and shows the guest's information; false where PelnoLor has no such guest.</summary>
        internal static bool CheckIn(KeyValuePair<UserIdParam, object> userId, string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            var userData = PluginContext.UserClient.GetUserInfo(userId, 0).Data;
            // A missing answer, or any status other than Ok, is treated as no such guest.
            if (userData == null || userData.Status != PelnoLorStatus.Ok)
            {
                Log.Information("No PelnoLor guest for the scanned {Barcode}", barcode);
                return false;
            }

            // Marks the check-in as not made by hand, then stores the guest with the scanned code
            // on the refreshed order.
            order.SetCheckInByHand(false, operationService).SetCheckinData(CheckinData.Parse(userData), operationService, barcode);
            // The window's errors go to an empty handler.
            PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(order.Id, viewManager, _ => { }, operationService));
            return true;
        }

        /// <summary>A promocode: kept on the order with whether PelnoLor applies it for the checked-in guest.</summary>
        public static PromocodeHelper.PromocodeStatus OnPromocodeScanned(string promocode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            // The checked-in guest's phone, or null where nobody is checked in, is passed along
            // with the code.
            var status = PromocodeHelper.CheckPromocode(promocode, order.GetCheckinData(operationService)?.UserPhone);
            // An unknown promocode leaves the order unchanged.
            if (status == PromocodeHelper.PromocodeStatus.NotFound)
                return status;
            // The code is stored before the status, on the order re-read after the first write.
            order.SetPromocodeData(promocode, operationService).SetPromocodeStatus(status, operationService);
            return status;
        }
    }
}
