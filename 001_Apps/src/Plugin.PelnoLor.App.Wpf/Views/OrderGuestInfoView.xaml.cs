/*
 * Window for the guest checked in to the order, built through Generator.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class OrderGuestInfoView : PluginWindow
    {
        private OrderGuestInfoView(OrderGuestInfoViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// The model reads the guest and the promocode while it is being built, so each call shows
        /// the order's state at that moment.
        /// </summary>
        internal static OrderGuestInfoView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService) =>
            new OrderGuestInfoView(new OrderGuestInfoViewModel(new OrderGuestInfoModel(orderId, viewManager, onError, operationService)));
    }
}
