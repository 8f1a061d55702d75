/*
 * Forwards order changes to a local pipe client. Callers push order events into SendOrder, where
 * they are grouped by order id and throttled. The handler then rebuilds the full order payload
 * from the current order state and sends it. The pipe client is started at the end of
 * construction, after the subscription exists.
 */
using Clients.LocalChanel.Interfaces;
using Plugin.PelnoLor.App.Extensions.Order;
using Plugin.PelnoLor.App.Extensions.Order.Bravanex;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Interfaces;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Models.Bravanex;
using ReactiveUI;
using Resto.Front.Api;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Plugin.PelnoLor.App.Services
{
    public class BravanexClientService : IBravanexClientService, IDisposable
    {
        private readonly IPipeClient _client;
        private readonly ILog _logger;
        private readonly IOperationService _operationService;
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private const int VerboseDefaultValue = 1;

        public ISubject<RxOrderEvent> SendOrder { get; set; }

        public BravanexClientService(IPipeClient client, IOperationService operationService)
        {
            _client = client;
            _logger = PluginContext.IikoLogger;
            _operationService = operationService;

            SendOrder = new Subject<RxOrderEvent>();

            // Null events are dropped. For each order id, only the last event of a burst is
            // handled, once 200 ms pass with no further event for that id. For example, events at
            // 0, 100 and 250 ms lead to a single send at about 450 ms.
            SendOrder.WhereNotNull()
                .GroupBy(orderEvent => orderEvent.OrderId).SelectMany(order => order.Throttle(TimeSpan.FromMilliseconds(200)))
                .Subscribe(SendOrderHandler)
                .DisposeWith(_disposables);

            StartClient();
        }

        private void SendOrderHandler(RxOrderEvent orderEventHandle)
        {
            try
            {
                var order = _operationService.TryGetOrderById(orderEventHandle.OrderId);

                // A missing order is thrown and caught below, so it only produces an error log
                // entry and nothing is sent.
                if (order == null)
                {
                    throw new Exception("Order not found");
                }

                var checkinData = order.GetCheckinData();
                var orderForBravanex = order.GetOrderForBravanex(checkinData, order.GetMarketingActionCalcData());

                _client.SendMessage(orderForBravanex);
            }
            catch (Exception exception)
            {
                _logger?.Error($"Error sending order: {exception}");
            }
        }

        public void StartClient()
        {
            _client.StartClient();
        }

        public void SendMessage(BravanexOrderHandler message)
        {
            // The returned observable is discarded, so the caller gets neither a result nor an
            // exception from this send.
            Observable.StartAsync(async () => _client.SendMessage(message));
        }

        public void Dispose()
        {
            // Only the order subscription is disposed here; this method does not stop the pipe
            // client.
            _disposables?.Dispose();
        }
    }
}
