using System;
using System.Threading;
using System.Windows;
using Autofac;
using ReactiveUI;
using ZallaTix.Sdk.Exceptions;
using ZallaTix.Sdk.Extensions;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.ViewModels;

namespace ZallaTix.Sdk.Services
{
    /// <summary>
    /// Shows the QuickPay windows, each found as the <see cref="IViewFor{T}"/> of its view model through
    /// <see cref="ContainerBuilderExtensions.RegisterAssemblyScreens"/>, on a window thread of its own. WPF types stay
    /// inside <see cref="ShowWindow{TViewModel}"/>: where WPF can't run, the window fails as cancelled.
    /// </summary>
    public class YPayViewService : IYPayViewService
    {
        private ILifetimeScope _scope;

        /// <summary>A container with the windows of this assembly.</summary>
        public static IContainer BuildScreens()
        {
            var builder = new ContainerBuilder();
            builder.RegisterAssemblyScreens(typeof(YPayViewService).Assembly);
            return builder.Build();
        }

        public string ShowScanRequestHandlingView() =>
            ShowDialog<ScanRequestViewModel>("Оплата ZallaTix отменена: код не отсканирован").ScannedText;

        public void ShowPaymentConfirmView() =>
            ShowDialog<PaymentConfirmViewModel>("Оплата ZallaTix не подтверждена");

        private TViewModel ShowDialog<TViewModel>(string cancelMessage) where TViewModel : class
        {
            TViewModel viewModel = null;
            bool? confirmed = null;
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    _scope ??= BuildScreens();
                    viewModel = _scope.Resolve<TViewModel>();
                    confirmed = ShowWindow(viewModel);
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (failure != null)
                throw new CancellationOperationException($"{cancelMessage}: {failure.Message}");
            if (confirmed != true)
                throw new CancellationOperationException(cancelMessage);
            return viewModel;
        }

        private bool? ShowWindow<TViewModel>(TViewModel viewModel) where TViewModel : class
        {
            var view = _scope.Resolve<IViewFor<TViewModel>>();
            view.ViewModel = viewModel;
            return ((Window)view).ShowDialog();
        }
    }
}
