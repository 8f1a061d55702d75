/*
 * The loyalty program window, created only through Generator; Bind attaches the view model and
 * hooks scanning and disposal.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class ActionSelectorView : PluginWindow
    {
        private ActionSelectorView(ActionSelectorViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// Builds the model, the view model and the window in one chain. The constructor is
        /// private, so this is the only way to create the window.
        /// </summary>
        internal static ActionSelectorView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService) =>
            new ActionSelectorView(new ActionSelectorViewModel(new ActionSelectorModel(orderId, viewManager, onError, operationService)));
    }
}
