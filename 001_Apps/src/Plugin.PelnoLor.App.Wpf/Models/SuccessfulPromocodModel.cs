/*
 * Builds the text for the success window after a promocode or MTS offer was applied, plus an
 * optional service message from PromocodeHelper. Continue then opens the guest info window if a
 * guest is checked in, or the action selector otherwise.
 */
using System;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Wpf.Enums;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    /// <summary>Tells that the promocode or the MTS offer was applied, then goes on to the guest or the loyalty program.</summary>
    internal sealed class SuccessfulPromocodModel : OrderWindowModel
    {
        public SuccessfulPromocodModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService, PromocodeAction action)
            : base(orderId, viewManager, onError, operationService)
        {
            var order = operationService.GetOrderById(orderId);
            // MtsPremium gets its own fixed text. Every other action, Default included, shows the
            // localized word for success followed by the promocode stored on the order.
            Message = action switch
            {
                PromocodeAction.MtsPremium => CultureHelper.GetCultureString("string_mts_pass_applied_successfully"),
                _ => $"{CultureHelper.GetCultureString("string_successfully")}: {order.GetPromocodeData()}"
            };
            // The phone is null when no guest is checked in; the helper decides from the code and
            // the phone whether there is a message.
            ServiceMessage = PromocodeHelper.TryGetServiceMessage(order.GetPromocodeData(), CheckinData?.UserPhone);
        }

        public string Message { get; }
        public string ServiceMessage { get; }

        public void Continue()
        {
            // CheckinData is read again at this point, so a guest checked in while the window was
            // open still leads to the guest info window.
            if (CheckinData != null)
                ShowGuestInfo();
            else
                GoToBackPopUp();
        }
    }
}
