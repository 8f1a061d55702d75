/*
 * Window shown when a promocode is not applied. It shares PromocodeResultViewModel with the
 * success window, and only the Back command does anything here.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Plugin.PelnoLor.App.Wpf.Enums;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class ErrorPromocodeView : PluginWindow
    {
        private ErrorPromocodeView(PromocodeResultViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// parent defaults to Default, so a caller that leaves it out gets the action selector as
        /// the way back. The rejected code is passed on for display.
        /// </summary>
        internal static ErrorPromocodeView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService, string promocode, WindowsParrent parent = WindowsParrent.Default) =>
            new ErrorPromocodeView(new PromocodeResultViewModel(new ErrorPromocodeModel(orderId, viewManager, onError, operationService, promocode, parent)));
    }
}
