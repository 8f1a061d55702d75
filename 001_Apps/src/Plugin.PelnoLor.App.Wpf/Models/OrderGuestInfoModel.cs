/*
 * Shows the guest checked in to the order, with the order's promocode and its status. From here
 * the cashier can open the guest's profile, open the promocode window, go back to the action
 * selector, or close the session and return to the order.
 */
using System;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    /// <summary>The guest checked in to the order, the promocode and their actions.</summary>
    internal sealed class OrderGuestInfoModel : OrderWindowModel
    {
        public OrderGuestInfoModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
            : base(orderId, viewManager, onError, operationService)
        {
            // Guest, Promocode and PromocodeStatus are read once, here. Later changes to the order
            // do not refresh them while this window is open.
            Guest = CheckinData;
            var order = operationService.GetOrderById(orderId);
            Promocode = order.GetPromocodeData();
            PromocodeStatus = order.GetPromocodeStatus();
        }

        public CheckinData Guest { get; }
        public string Promocode { get; }
        public PromocodeHelper.PromocodeStatus PromocodeStatus { get; }

        /// <summary>
        /// If no guest is checked in, Guest is null and the profile window gets a null phone.
        /// </summary>
        public void GoToProfile() => PluginContext.ViewSession.ShowView(() =>
            GuestProfileView.Generator(Guest?.UserPhone, OrderId, ViewManager, OnError, OperationService));

        /// <summary>
        /// Passing OrderGuestInfo as the parent makes the promocode window's Back return here
        /// rather than to the action selector.
        /// </summary>
        public void GoToPromocode() => PluginContext.ViewSession.ShowView(() =>
            UsePromocodeView.Generator(OrderId, ViewManager, OnError, OperationService, WindowsParrent.OrderGuestInfo));

        public void ToOrder() => PluginContext.ViewSession.Close();
    }
}
