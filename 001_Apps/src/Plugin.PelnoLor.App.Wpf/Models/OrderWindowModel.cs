/*
 * Base for the windows that act on one order. It holds the order id and the front-end services and
 * hands them unchanged to each next window's Generator. Input setters trim what the cashier types.
 * CheckinData reads the order's check-in fresh on each access. Two helpers open the action
 * selector or the guest info window through the shared view session.
 */
using System;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    /// <summary>What a window of an order's loyalty shares: the order, and the way back to the loyalty program window.</summary>
    public abstract class OrderWindowModel : BaseModel
    {
        /// <summary>
        /// The arguments are stored as given and passed along to every window opened from this one.
        /// </summary>
        protected OrderWindowModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            OrderId = orderId;
            ViewManager = viewManager;
            OnError = onError;
            OperationService = operationService;
        }

        public Guid OrderId { get; }
        protected IViewManager ViewManager { get; }
        protected Action<Exception> OnError { get; }
        protected IOperationService OperationService { get; }

        /// <summary>Keeps what the cashier typed, trimmed, and tells the window.</summary>
        protected void SetInput(ref string field, string value, string propertyName)
        {
            // A null value stays null; for example, ' 79001234567 ' is stored as '79001234567'.
            field = value?.Trim();
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// This is not cached: each read looks the order up again, so it reflects a check-in made
        /// after this model was built. Callers guard it with ?. because it can be null when no
        /// guest is checked in.
        /// </summary>
        protected CheckinData CheckinData => OperationService.GetOrderById(OrderId).GetCheckinData(OperationService);

        public void GoToBackPopUp() =>
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(OrderId, ViewManager, OnError, OperationService));

        protected void ShowGuestInfo() =>
            PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(OrderId, ViewManager, OnError, OperationService));
    }
}
