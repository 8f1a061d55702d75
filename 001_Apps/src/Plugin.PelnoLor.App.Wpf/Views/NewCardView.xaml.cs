/*
 * New card window, built through Generator from the order id and the front-end services.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class NewCardView : PluginWindow
    {
        private NewCardView(NewCardViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// Each call builds a new model, so the phone and card fields start empty.
        /// </summary>
        internal static NewCardView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService) =>
            new NewCardView(new NewCardViewModel(new NewCardModel(orderId, viewManager, onError, operationService)));
    }
}
