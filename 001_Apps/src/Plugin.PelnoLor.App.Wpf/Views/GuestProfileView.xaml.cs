/*
 * Guest profile window, created for a phone rather than from the order's check-in.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class GuestProfileView : PluginWindow
    {
        private GuestProfileView(GuestProfileViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// The phone can be null when no guest is checked in. The order id is nullable here, unlike
        /// in the other Generators.
        /// </summary>
        internal static GuestProfileView Generator(string phone, Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService) =>
            new GuestProfileView(new GuestProfileViewModel(new GuestProfileModel(phone, orderId, viewManager, onError, operationService)));
    }
}
