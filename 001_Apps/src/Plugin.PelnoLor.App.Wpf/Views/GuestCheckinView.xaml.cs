/*
 * Guest check-in window, built through Generator from the order id and the front-end services.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class GuestCheckinView : PluginWindow
    {
        private GuestCheckinView(GuestCheckinViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// Each call builds a new model and view model, so the fields start empty every time the
        /// window is shown.
        /// </summary>
        internal static GuestCheckinView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService) =>
            new GuestCheckinView(new GuestCheckinViewModel(new GuestCheckinModel(orderId, viewManager, onError, operationService)));
    }
}
