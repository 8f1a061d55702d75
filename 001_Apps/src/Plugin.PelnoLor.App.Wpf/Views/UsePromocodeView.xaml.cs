/*
 * Builds the promocode entry window the same way. Generator wraps the order, the services and the
 * parent window kind (Default unless given) into a UsePromocodeModel and a UsePromocodeViewModel,
 * and the private constructor loads the XAML and then binds it.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Plugin.PelnoLor.App.Wpf.Enums;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class UsePromocodeView : PluginWindow
    {
        private UsePromocodeView(UsePromocodeViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        internal static UsePromocodeView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService, WindowsParrent parent = WindowsParrent.Default) =>
            new UsePromocodeView(new UsePromocodeViewModel(new UsePromocodeModel(orderId, viewManager, onError, operationService, parent)));
    }
}
