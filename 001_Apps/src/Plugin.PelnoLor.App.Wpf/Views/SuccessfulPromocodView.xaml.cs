/*
 * Builds the window shown after a promocode action. Generator wraps the order, the services and
 * the action into a SuccessfulPromocodModel and then a PromocodeResultViewModel, and hands that to
 * the private constructor, which loads the XAML and then binds it.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Plugin.PelnoLor.App.Wpf.Enums;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class SuccessfulPromocodView : PluginWindow
    {
        private SuccessfulPromocodView(PromocodeResultViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        internal static SuccessfulPromocodView Generator(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService, PromocodeAction action) =>
            new SuccessfulPromocodView(new PromocodeResultViewModel(new SuccessfulPromocodModel(orderId, viewManager, onError, operationService, action)));
    }
}
