/*
 * Reacts to order, payment-screen and storno notifications from the front API. New orders and
 * payment-screen updates push an order id to the Bravanex client's SendOrder stream, and closed
 * non-delivery orders are sent to PelnoLor. Stornoed orders may be queued for refund
 * fiscalization; they also have their check-in data cleared and are deleted from PelnoLor. All
 * four subscriptions live in one CompositeDisposable, which the constructor fills and Dispose
 * releases. An error on the new-order subscription disposes the whole set and subscribes
 * everything again.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Ninject;
using Plugin.PelnoLor.App.Extensions;
using Plugin.PelnoLor.App.Extensions.Order;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Models.Bravanex;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.PelnoLor.App.Handlers
{
    public sealed class OrderEventsHandler: IDisposable
    {
        #region Проперти и поля

        /// <summary>
        /// Подписка на события работы с классом
        /// </summary>
        private CompositeDisposable _disposable;

        #endregion

        #region Конструкторы

        public OrderEventsHandler()
        {
            // Subscriptions start as soon as the handler is constructed, so nothing else needs to
            // be called.
            SetUp();
        }
        
        public void Dispose()
        {
            _disposable?.Dispose();
        }

        #endregion

        #region Методы

        /// <summary>
        /// Метод установки обработчиков событий 
        /// </summary>
        private void SetUp()
        {
            // SetUp replaces the field every time it runs. OnOrderChangedError depends on this to
            // rebuild all four subscriptions after it has disposed the old set.
            _disposable = new CompositeDisposable
            {
                // Subscribe Notifications.OrderChanged
                PluginContext.Notifications.OrderChanged
                    .Where(e => e.Entity.Status == OrderStatus.New)
                    .Select(e => e.Entity)
                    .Subscribe(
                        order =>
                        {
                            try
                            {
                                // Only OrderChanged events with status New reach this point, and
                                // the push runs on the notification thread. Any exception from
                                // SendOrder is logged here, so it does not end the subscription.
                                PluginContext.BravanexClientService.SendOrder.OnNext(new RxOrderEvent { OrderId = order.Id });
                            }
                            catch (Exception e)
                            {
                                Log.Error(e, "При отправке данных о заказе в приложение Bravanex произошла ошибка");
                            }
                        },
                        OnOrderChangedError),

                // Subscribe Notifications.OrderChanged
                PluginContext.Notifications.OrderChanged
                    .Where(e => e.EventType == Resto.Front.Api.Data.Common.EntityEventType.Updated)
                    .Where(e => e.Entity.Status == OrderStatus.Closed)
                    .GroupBy(e => e.Entity.Id).SelectMany(order => order.Throttle(TimeSpan.FromSeconds(1)))
                    .Subscribe(PayAndCloseOrder),
                
                // Subscribe Notifications.PaymentScreenUpdated
                PluginContext.Notifications.PaymentScreenUpdated
                    .Subscribe(
                        args =>
                        {
                            // The push to SendOrder is moved onto a task-pool thread, so handling
                            // the notification does not wait for it. Errors are logged inside the
                            // task.
                            Task.Factory.StartNew(() =>
                            {
                                try
                                {
                                    PluginContext.BravanexClientService.SendOrder.OnNext(new RxOrderEvent { OrderId = args.Item1.OrderId });
                                }
                                catch (Exception e)
                                {
                                    Log.Error(e, "При отправке данных о заказе в приложение Bravanex произошла ошибка");
                                }
                            });
                        }
                    ),
                
                // Subscribe Notifications.OrderStorned
                PluginContext.Notifications.OrderStorned
                    .Subscribe(OnOrderStorned)
            };
        }

        #region Private

        /// <summary>
        /// Метод, отправляющий закрытый заказ в PelnoLor
        /// </summary>
        /// <param name="args"> Аргументы события </param>
        private void PayAndCloseOrder(Resto.Front.Api.Data.Common.EntityChangedEventArgs<IOrder> args)
            => Task.Run(() =>
            {
                // Events reach this method grouped by order id, with a one-second throttle per
                // group. For example, three Updated events with status Closed for one order, each
                // 0.5 s apart, cause a single call one second after the last one. The work itself
                // then runs on a task-pool thread.
                try
                {
                    // Delivery orders are never sent to PelnoLor from here.
                    if (args.Entity is not IDeliveryOrder)
                        args.Entity.SendToPelnoLor();
                }
                catch (Exception ex)
                { Log.Error(ex, "Event {EventName} failed with error: {ErrorMessage}", nameof(PayAndCloseOrder), ex.Message); }
            });

        /// <summary>
        /// Метод, вызываемый при возвращении средств или отмене заказа для внесения соответствующих изменений в заказ и запросы
        /// </summary>
        /// <param name="arg"> Сторнированный заказ, идентификатор заказа и пользователь </param>
        private void OnOrderStorned((Resto.Front.Api.Data.Orders.IOrder, Guid, Resto.Front.Api.Data.Security.IUser) arg)
        {
            // The config is loaded again on every storno. A null config skips the fiscalization
            // step but not the steps after it.
            var config = PluginContext.Kernel.Get<Helpers.Config.PluginConfigLoader>().Load(true);
            if (config?.FiscalizeZallaTixPayments == true)
            {
                // Если оплата была произведена через Яндекс.Пэй, заказ помечается для отправки фискализации возврата.
                var zallaTixPaymentTypeId = PluginContext.Operations.GetYandexQuickPayPaymentType()?.Id ?? Guid.Empty;
                // Guid.Empty is used when the payment type cannot be found. The check below then
                // refuses to mark the order even if some payment matched that id.
                var hasZallaTixPayment = arg.Item1?.Payments?.Any(x => x.Type.Id == zallaTixPaymentTypeId) == true;

                if (zallaTixPaymentTypeId != Guid.Empty && hasZallaTixPayment)
                {
                    Log.Information("Заказ {Num}:{Id}. Оплата возвращена и заказ помечен как обязательный для отправки фискализации возврата.",
                        arg.Item1.Number,
                        arg.Item1.Id);
                    arg.Item1.AddToFiscalizationQueue();
                }
            }

            // Check-in data is cleared in a background task after a 3-second delay. The task
            // fetches the order again by the id from the event tuple, and if the order is not
            // found, nothing is cleared.
            Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(TimeSpan.FromSeconds(3));
                    var order = PluginContext.Operations.TryGetOrderById(arg.Item2);

                    if (order != null)
                    {
                        Log.Information("Из заказа {Num}:{Id} будет удалена информация по чекину в связи с возвратом средств", order.Number, order.Id);
                        order.ClearCheckinData();
                    }
                }
                catch (Exception ex)
                { Log.Error(ex, "Event {EventName} failed with error: {ErrorMessage}", "Clear Checkin Data On Storno", ex.Message); }
            });
            
            // This runs on the notification thread right after the background task starts, without
            // waiting for it. As a result, deletion from PelnoLor normally happens before the
            // check-in data is cleared.
            try
            { 
                if (arg.Item1 is not IDeliveryOrder) 
                    DeleteOrderFromPelnoLor(arg.Item1); 
            }
            catch (Exception ex) 
            { Log.Error(ex, "Event {EventName} failed with error: {ErrorMessage}", nameof(DeleteOrderFromPelnoLor), ex.Message); }
        }

        /// <summary>
        /// Метод удаляет заказ из сервисы PelnoLor
        /// </summary>
        /// <param name="order"> Объект заказа </param>
        private void DeleteOrderFromPelnoLor(IOrder order)
            => order.DeleteFromPelnoLor();

        /// <summary>
        /// Метод описывает действия при ошибке в подписке на события производимые с заказом 
        /// </summary>
        /// <param name="exception"> Объект вызванного исключения </param>
        private void OnOrderChangedError(Exception exception)
        {
            // Disposing the set ends every subscription, including the ones that did not fail.
            // SetUp then creates a new CompositeDisposable with fresh subscriptions.
            Log.Error(exception, exception?.Message);
            _disposable?.Dispose();
            SetUp();
        }

        #endregion

        #endregion
    }
}
