using System;
using System.Collections.Generic;
using Ninject;
using Ninject.Modules;
using Plugin.PelnoLor.App;
using Program.Tests.Plugin;
using Resto.Front.Api.InMemory;
using Stubs.Services;
using ZallaTix.Sdk.DependencyInjection.Ninject;
using ZallaTix.Sdk.Events;
using ZallaTix.Sdk.Exceptions;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.Models.Events;
using ZallaTix.Sdk.Processors;

namespace Program.Tests.QuickPay
{
    /// <summary>
    /// The QuickPay payment system as the plugin joins it, the plugin started as <see cref="PluginStand"/> starts it.
    /// QuickPay gets a stand-in server of its own, which the plugin's background work does not reach. Where a path needs a
    /// QuickPay window, which is WPF, the plugin's bindings take the cashier's side of the windows.
    /// </summary>
    public sealed class QuickPayStand : IDisposable
    {
        /// <summary>The cashier's side of the QuickPay windows, which are WPF and don't run here.</summary>
        public class Windows : IYPayViewService
        {
            /// <summary>
            /// Each scan-window call takes the next queued text. An empty queue acts as the cashier
            /// cancelling the scan.
            /// </summary>
            public Queue<string> Scans { get; } = new Queue<string>();
            /// <summary>
            /// Setting this to false makes the confirm window throw the cancellation instead of
            /// returning.
            /// </summary>
            public bool Confirm { get; set; } = true;

            public string ShowScanRequestHandlingView() =>
                Scans.Count > 0 ? Scans.Dequeue() : throw new CancellationOperationException("Сканирование отменено");

            public void ShowPaymentConfirmView()
            {
                if (!Confirm)
                    throw new CancellationOperationException("Оплата не подтверждена");
            }
        }

        private sealed class WindowsModule : NinjectModule
        {
            private readonly IYPayViewService _windows;

            public WindowsModule(IYPayViewService windows) => _windows = windows;

            public override void Load() => Bind<IYPayViewService>().ToConstant(_windows);
        }

        private readonly IDisposable _subscription;
        private readonly IKernel _windowsKernel;

        public QuickPayStand(bool windows = false)
        {
            // QuickPay gets its own server on a free port, apart from the server the plugin's
            // background work uses.
            Server = new StubServer(PelnoLorStand.FreePort());
            Server.Start();
            Plugin = new PluginStand(settings => settings["quickpay_server"] = Server.BaseUrl);
            if (windows)
                _windowsKernel = new StandardKernel(new NinjectHttpClientModule(), new PluginModule(Plugin.ConfigFolder), new WindowsModule(View));
            Kernel = _windowsKernel ?? PluginContext.Kernel;
            Service = Kernel.Get<IYPayService>();
            Processor = Kernel.Get<PriroTiaPaymentProcessor>();
            // The subscription starts before any payment, so every failed-payment event of the
            // test is collected.
            _subscription = RxZallaTixEvents.QuickPayFailedPaymentEvents.Subscribe(FailedPayments.Add);
        }

        public PluginStand Plugin { get; }
        public StubServer Server { get; }
        public InMemoryFront Front => Plugin.Front;
        public PaymentType PaymentType => Plugin.QuickPay;
        public IKernel Kernel { get; }
        public Windows View { get; } = new Windows();
        public IYPayService Service { get; }
        public PriroTiaPaymentProcessor Processor { get; }
        public List<YandexQuickPayFailedPaymentEvent> FailedPayments { get; } = new List<YandexQuickPayFailedPaymentEvent>();

        /// <summary>An order with a sale token that the QuickPay server knows in that state.</summary>
        public Order AddOrderWithToken(string token, SaleTokenState state, params (string Name, decimal Price, decimal Amount)[] items)
        {
            var order = Front.AddOrder(items);
            Server.QuickPay.GiveToken(token, state);
            Service.AddYToken(order, token, Front);
            return order;
        }

        /// <summary>Pays the order's result sum as iikoFront does when the cashier adds the QuickPay payment.</summary>
        public Guid Pay(Order order)
        {
            var transactionId = Guid.NewGuid();
            // Each call pays the whole result sum with a fresh transaction id. The QuickPay order
            // id is built from that id.
            Processor.Pay(order.ResultSum, order, new PaymentItem { Type = PaymentType, Sum = order.ResultSum }, transactionId,
                null, Front.Cashier, Front, null, Front.ViewManager, null);
            return transactionId;
        }

        public void Dispose()
        {
            // The server goes last, after everything that can still send to it.
            _subscription.Dispose();
            _windowsKernel?.Dispose();
            Plugin.Dispose();
            Server.Dispose();
        }
    }
}
