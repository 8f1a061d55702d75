/*
 * Guest registration window, built through Generator from the order id and the front-end services.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class GuestRegistrationView : PluginWindow
    {
        private GuestRegistrationView(GuestRegistrationViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// A new model per call means that a code sent in an earlier window is not kept.
        /// </summary>
        internal static GuestRegistrationView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService) =>
            new GuestRegistrationView(new GuestRegistrationViewModel(new GuestRegistrationModel(orderId, viewManager, onError, operationService)));
    }
}
