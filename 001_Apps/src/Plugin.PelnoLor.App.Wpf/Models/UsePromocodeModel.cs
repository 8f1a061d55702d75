/*
 * Takes a promocode typed for the order and checks it against the checked-in guest's phone. The
 * resulting status is stored on the order, and the code itself is stored only when the status is
 * Applied. The success or error window is then shown. Back returns to whichever window opened this
 * one.
 */
using System;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    /// <summary>A promocode typed for the order, applied where PelnoLor takes it for the checked-in guest.</summary>
    internal sealed class UsePromocodeModel : OrderWindowModel
    {
        /// <summary>
        /// Records which window opened this one. Back uses it to decide where to return, and it is
        /// handed on to the error window.
        /// </summary>
        private readonly WindowsParrent _parent;
        private string _promocode;

        public UsePromocodeModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService, WindowsParrent parent)
            : base(orderId, viewManager, onError, operationService)
        {
            _parent = parent;
        }

        public string Promocode
        {
            get => _promocode;
            set => SetInput(ref _promocode, value, nameof(Promocode));
        }

        public void Apply() => RunLoadingOperation(() =>
        {
            var order = OperationService.GetOrderById(OrderId);
            // The phone is null when no guest is checked in; PromocodeHelper decides the status
            // from the code and the phone.
            var status = PromocodeHelper.CheckPromocode(Promocode, CheckinData?.UserPhone);
            // The status is stored for every outcome, failures included, before the branch below.
            order.SetPromocodeStatus(status, OperationService);
            if (status == PromocodeHelper.PromocodeStatus.Applied)
            {
                // Only an Applied code is written to the order as its promocode; this method does
                // not write a rejected code.
                order.SetPromocodeData(Promocode, OperationService);
                PluginContext.ViewSession.ShowView(() => SuccessfulPromocodView.Generator(OrderId, ViewManager, OnError, OperationService, PromocodeAction.Default));
                return;
            }

            // The value is copied to a local so that the deferred view factory uses the code typed
            // at this moment, not whatever Promocode holds when the lambda runs.
            var promocode = Promocode;
            PluginContext.ViewSession.ShowView(() => ErrorPromocodeView.Generator(OrderId, ViewManager, OnError, OperationService, promocode, _parent));
        });

        /// <summary>Back to the window that the promocode was typed from.</summary>
        public void Back()
        {
            // Any parent other than OrderGuestInfo, Default included, goes back to the action
            // selector.
            if (_parent == WindowsParrent.OrderGuestInfo)
                ShowGuestInfo();
            else
                GoToBackPopUp();
        }
    }
}
