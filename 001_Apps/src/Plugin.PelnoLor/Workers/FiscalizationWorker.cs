/*
 * Every 15 seconds, sends closed orders paid with the ZallaTix payment type to the fiscalization
 * connector, then sends refunds for order ids waiting in the refund queue. A sale candidate must
 * be closed, last changed on this terminal, not yet flagged and carry a qualifying payment. Each
 * candidate is turned into items, a total and VAT groups, and is flagged in its external data once
 * the connector accepts it. Refund ids leave the queue only after the connector accepts them.
 * Payment type ids and configuration are re-read on every tick, so changes take effect without a
 * restart.
 */
using Atol.Connector.App.Endpoints.Fiscalization.Advance.Models;
using Awesome.Worker.Base;
using Ninject;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ZallaTix.Sdk.Extensions;
using Plugin.PelnoLor.App.Extensions;
using Plugin.PelnoLor.App.Extensions.Order;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Models;
using Clients.AtolConnector.Clients;
using Clients.AtolConnector.Models;

namespace Plugin.PelnoLor.App.Workers
{
    public class FiscalizationWorker : BaseWorker
    {
        /// <summary>
        /// Key in the order's external data that marks an order as already sent. Orders with this
        /// flag set are skipped on later ticks.
        /// </summary>
        private const string FiscalizedKey = "Fiscalized?";

        /// <summary>
        /// Yandex Сплитование используется как оплата из бонусной программы iiko
        /// </summary>
        private Guid _zallaTixPaymentTypeId;

        private Guid _pelnoLorDiscountTypeId;

        private readonly IOperationService _operationService;
        private readonly IAtolConnectorClient _atolConnectorClient;
        /// <summary>
        /// Only orders whose last change came from this terminal are picked up, so each order is
        /// handled by a single terminal.
        /// </summary>
        private readonly Guid _currentTerminalId;

        public FiscalizationWorker(IOperationService operationService,
                                   IAtolConnectorClient atolConnectorClient) : base("FiscalizationWorker", TimeSpan.FromSeconds(15), Log.Logger)
        {
            // The refund queue and all ids are set before Start is called at the end of the
            // constructor, because Elapsed reads them.
            FiscalizationExtensions.InitializeQueue();

            _operationService = operationService;
            _atolConnectorClient = atolConnectorClient;
            _currentTerminalId = _operationService.GetHostTerminal().Id;
            // Yandex Сплитование используется как оплата из бонусной программы iiko
            _zallaTixPaymentTypeId = _operationService.GetYandexQuickPayPaymentType().Id;
            _pelnoLorDiscountTypeId = PluginContext.Operations.GetPelnoLorDiscountPaymentType().Id;
            Start();
        }

        public override void Elapsed()
        {
            // Exceptions thrown before the per-order loop in SellFiscalizations, while loading
            // configuration or the order list, are not caught there. They leave Elapsed before
            // refunds run.
            SellFiscalizations();
            RefundFiscalizations();
        }

        private void SellFiscalizations()
        {
            // Обновляем id scам после того как iiko обработала их удаление/создание
            // Актуально для случаев оформления заказа без бонуса
            _pelnoLorDiscountTypeId = PluginContext.Operations.GetPelnoLorDiscountPaymentType().Id;
            // Yandex Сплитование используется как оплата из бонусной программы iiko
            _zallaTixPaymentTypeId = _operationService.GetYandexQuickPayPaymentType().Id;
            // The store department id is loaded once per tick and sent with every order in that
            // tick.
            var storeId = PluginContext.Kernel.Get<PelnoLorConfigLoader>().Load().StoreDepartmentId;
            var fiscalizeOrders = new List<IOrder>();

            fiscalizeOrders.AddRange(_operationService.GetOrders(false, false)
                         .Where(x => x.Status == OrderStatus.Closed) // Только закрытые заказы
                         .Where(x => x.LastChangedTerminalId.Equals(_currentTerminalId)) // Только в текущей кассе, чтобы не было задвоений
                         .Where(NotFiscalized) // Еще не фискализировали
                         .Where(HaveFiscalizePayments)); // Наличие оплат, требующих фискализацию

            if (fiscalizeOrders != null && fiscalizeOrders.Any())
            {
                Logger.Information("На фискализацию будут отправлены заказы: {Orders}", fiscalizeOrders.Select(x => $"{x.Number}:{x.Id}"));
            }
            foreach (var order in fiscalizeOrders)
            {
                // Each order has its own try block, so a failing order is logged and the rest of
                // the list is still sent. A failed order stays unflagged and is picked up again on
                // the next tick.
                try
                {
                    var items = order.GetFiscalizationItems();
                    if (items == null)
                    {
                        Logger.Error("Не удалось собрать данные для фискализации по заказу {Id}", order.Id);
                        // Уходим к следующему заказу
                        continue;
                    }

                    // Если SP Discount payment удалили из заказа после calc
                    if (order.Payments.FirstOrDefault(x => x.Type.Id == _pelnoLorDiscountTypeId) == null)
                    {
                        Logger.Information("Из заказа была вручную удалена скидка из калка, скидки не будут учавствовать в рассчете фискализации");

                        // Для корректной фискализации нужно в Atol передавать сумму после скидки
                        // Нет скидки - значит мы её обнуляем
                        // Остальное посчитается ниже по коду
                        items.ForEach(x => x.Discount = decimal.Zero);
                    }

                    // The total is the plain sum of item amounts; for example, items of 150.00 and
                    // 50.50 give 200.50. CloseTime.Value throws for an order with no close time,
                    // and the catch below logs that.
                    var fiscalization = new FiscaliztionAdvance
                    {
                        Source = "iiko_plugin",
                        ExternalId = $"ORDER-{order.Id}",
                        Order = new FiscalizationOrder
                        {
                            Number = order.Number.ToString(),
                            Date = DateTime.SpecifyKind(order.CloseTime.Value, DateTimeKind.Local)
                        },
                        Amount = items.Sum(x => x.Amount),
                        Customer = new FiscalizationCustomer
                        {
                            Email = order.GetGuestEmail(PluginContext.AppCache)
                        },
                        StoreDepartmentId = storeId.ToString(),
                        VatGroups = CalculateVatGroups(items)
                    };

                    var response = _atolConnectorClient.CreateFiscalization(fiscalization);

                    // Accepted and Conflict both count as success and set the flag. Any other
                    // status, or a null response, leaves the order to be retried on the next tick.
                    if (response?.StatusCode == HttpStatusCode.Accepted || response?.StatusCode == HttpStatusCode.Conflict)
                    {
                        SetFiscalized(order);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Не удалось отправить заказ на фискализацию");
                }
            }
        }

        private void RefundFiscalizations()
        {
            try
            {
                var queue = FiscalizationExtensions.GetFiscalizationRefundQueue();
                var successfullyRemovedQueue = new List<Guid>();
                foreach (var refundedOrderId in queue)
                {
                    // Empty ids are logged and skipped but never removed, so they are reported
                    // again on every tick.
                    if (refundedOrderId == Guid.Empty)
                    {
                        Logger.Error("В списке Id на возврат был Guid.Empty");
                        continue;
                    }

                    var response = _atolConnectorClient.RefundFiscalization(new FiscaliztionAdvanceRefund(refundedOrderId));
                    // Accepted, NoContent and Conflict count as done. Any other outcome keeps the
                    // id queued for the next tick.
                    if (response?.StatusCode == HttpStatusCode.Accepted || response?.StatusCode == HttpStatusCode.NoContent ||
                         response?.StatusCode == HttpStatusCode.Conflict)
                    {
                        successfullyRemovedQueue.Add(refundedOrderId);
                    }
                }
                // Ids are removed only after every send has finished. If any send throws, the
                // catch skips this loop, so ids already accepted in this tick stay queued and are
                // sent again next tick.
                foreach (var removedOrderGuid in successfullyRemovedQueue)
                {
                    FiscalizationExtensions.RemoveFromFiscalizationQueue(removedOrderGuid);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "В методе фискализации возврата произошла ошибка");
            }
        }

        /// <summary>
        /// Сгруппировать FiscalizationItem по VatPercent и посчитать сумму и НДС
        /// </summary>
        /// <param name="fiscalizationItems"></param>
        /// <returns></returns>
        private List<VatGroup> CalculateVatGroups(List<FiscalizationItem> fiscalizationItems)
        {
            // Groups are found by linear search and keep the order in which their percents first
            // appear.
            var vatGroups = new List<VatGroup>();
            foreach (var fiscalizationItem in fiscalizationItems)
            {
                var vatGroup = vatGroups.FirstOrDefault(x => x.VatPercent == fiscalizationItem.VatPercent);
                if (vatGroup != null)
                {
                    vatGroup.Amount += fiscalizationItem.Amount;
                }
                else
                {
                    vatGroups.Add(new VatGroup
                    {
                        VatPercent = (int?)fiscalizationItem.VatPercent,
                        Amount = fiscalizationItem.Amount,
                    });
                }
            }
            vatGroups.ForEach(x =>
            {
                if (x.VatPercent.HasValue)
                {
                    // VAT is extracted from a VAT-inclusive amount as Amount × p / (p + 100),
                    // rounded to 2 decimals away from zero. For example, 120.00 at 20% gives
                    // 20.00, and 100.00 at 10% gives 9.0909, which rounds to 9.09. A group with no
                    // percent gets no VatSum.
                    x.VatSum = Math.Round(x.Amount * x.VatPercent.Value / (x.VatPercent.Value + 100), 2, MidpointRounding.AwayFromZero);
                }
            });
            return vatGroups;
        }

        /// <summary>
        /// Ещё не производилась фискализация
        /// </summary>
        private bool NotFiscalized(IOrder order)
        {
            return order.GetExternalData<bool>(FiscalizedKey) == false;
        }

        /// <summary>
        /// Пометить заказ как фискализированный
        /// </summary>
        /// <param name="order"></param>
        private void SetFiscalized(IOrder order)
        {
            order.TrySetExternalData(FiscalizedKey, true);
        }

        /// <summary>
        /// Заказ содержит платежи, подлежащие фискализации
        /// </summary>
        private bool HaveFiscalizePayments(IOrder order)
        {
            // Configuration is loaded again for each candidate order. When
            // FiscalizeZallaTixPayments is off, no order qualifies and nothing is sent.
            var config = PluginContext.Kernel.Get<PluginConfigLoader>().Load();
            var haveFiscalizePayments = false;
            if (config.FiscalizeZallaTixPayments)
            {
                // Payments are matched against the type id refreshed at the start of the current
                // tick.
                haveFiscalizePayments = order.Payments.Any(x => x.Type.Id == _zallaTixPaymentTypeId);
            }
            return haveFiscalizePayments;
        }
    }
}
