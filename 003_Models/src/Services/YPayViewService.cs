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
    /// <see cref="ContainerBuilderExtensions.RegisterAssemblyScreens"/>. WPF types stay inside the methods.
    /// </summary>
    public class YPayViewService : IYPayViewService
    {
        private readonly ILifetimeScope _scope;

        public YPayViewService(ILifetimeScope scope)
        {
            _scope = scope;
        }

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
            var viewModel = _scope.Resolve<TViewModel>();
            bool? confirmed = null;
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var view = _scope.Resolve<IViewFor<TViewModel>>();
                    view.ViewModel = viewModel;
                    confirmed = ((Window)view).ShowDialog();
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
    }
}
