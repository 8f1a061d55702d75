using System;
using System.Collections.Generic;
using Clients.General.HttpClient.Interfaces;
using LazyCache;
using Ninject;
using Resto.Front.Api.InMemory;
using Stubs.Services;
using ZallaTix.Sdk.Data;
using ZallaTix.Sdk.DependencyInjection.Ninject;
using ZallaTix.Sdk.Events;
using ZallaTix.Sdk.Exceptions;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.Models;
using ZallaTix.Sdk.Models.Events;
using ZallaTix.Sdk.Processors;
using ZallaTix.Sdk.Services;

namespace Program.Tests.QuickPay
{
    /// <summary>The QuickPay payment system joined over the in-memory iikoFront and stubs/Services.</summary>
    public sealed class QuickPayStand : IDisposable
    {
        /// <summary>The cashier's side of the QuickPay windows, which are WPF and don't run here.</summary>
        public class Windows : IYPayViewService
        {
            public Queue<string> Scans { get; } = new Queue<string>();
            public bool Confirm { get; set; } = true;

            public string ShowScanRequestHandlingView() =>
                Scans.Count > 0 ? Scans.Dequeue() : throw new CancellationOperationException("Сканирование отменено");

            public void ShowPaymentConfirmView()
            {
                if (!Confirm)
                    throw new CancellationOperationException("Оплата не подтверждена");
            }
        }

        private readonly IDisposable _subscription;

        public QuickPayStand()
        {
            Log = new LogCapture();
            Server = new StubServer(PelnoLorStand.FreePort());
            Server.Start();
            Front = new InMemoryFront();
            Resto.Front.Api.PluginContext.Operations = Front;
            PaymentType = Front.AddPaymentType("ZallaTix", PriroTiaPaymentProcessor.Key);
            Kernel = new StandardKernel(new NinjectHttpClientModule());
            Client = new YPayClient(new PriroTiaConfiguration { Server = Server.BaseUrl, AuthorizationToken = "merchant" },
                Kernel.Get<IGenericHttpClient.Factory>(), Log.Logger);
            Service = new PriroTiaService(Log.Logger, new ExternalDataService(Front, Front.Cashier), Front, new CachingService(new LazyCache.Providers.MemoryCacheProvider(new Microsoft.Extensions.Caching.Memory.MemoryCache(new Microsoft.Extensions.Caching.Memory.MemoryCacheOptions()))), View, Front.Cashier);
            Processor = new PriroTiaPaymentProcessor(Log.Logger, Client, View, new TransformerProcessor(), Service, Service);
            _subscription = RxZallaTixEvents.QuickPayFailedPaymentEvents.Subscribe(FailedPayments.Add);
        }

        public LogCapture Log { get; }
        public StubServer Server { get; }
        public InMemoryFront Front { get; }
        public PaymentType PaymentType { get; }
        public StandardKernel Kernel { get; }
        public YPayClient Client { get; }
        public Windows View { get; } = new Windows();
        public PriroTiaService Service { get; }
        public PriroTiaPaymentProcessor Processor { get; }
        public List<YandexQuickPayFailedPaymentEvent> FailedPayments { get; } = new List<YandexQuickPayFailedPaymentEvent>();

        /// <summary>Pays the order's result sum as iikoFront does when the cashier adds the QuickPay payment.</summary>
        public Guid Pay(Order order)
        {
            var transactionId = Guid.NewGuid();
            Processor.Pay(order.ResultSum, order, new PaymentItem { Type = PaymentType, Sum = order.ResultSum }, transactionId,
                null, Front.Cashier, Front, null, Front.ViewManager, null);
            return transactionId;
        }

        public void Dispose()
        {
            _subscription.Dispose();
            Client.Dispose();
            Kernel.Dispose();
            Server.Dispose();
            Log.Dispose();
        }
    }
}
