using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.Sdk.Extensions;
using Clients.PelnoLor.Params;
using ReactiveUI;
using Resto.Front.Api.Data.Orders;
using Serilog;
using ZallaTix.Sdk.Events;
using ZallaTix.Sdk.Models.Events;

namespace Plugin.PelnoLor.App.Handlers
{
    /// <summary>
    /// Tags the guest whose QuickPay payment failed with the reason code. Failures for one order
    /// within 500 ms are throttled down to the last one.
    /// </summary>
    public sealed class PaymentErrorEventHandler : IDisposable
    {
        /// <summary>
        /// Контейнер Dispose-подписок
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        
        /// <summary>
        /// One instance, with no cashier, is shared by every tag call.
        /// </summary>
        private readonly AddTagsParams _params = new AddTagsParams
        {
            CashierId = null,
            CashierName = null
        };
        
        public PaymentErrorEventHandler()
        {
            SetUp();
        }

        /// <summary>
        /// Метод, устанавливающий обработчики событий
        /// </summary>
        private void SetUp()
        {
            // Обработчик ошибок платежа Яндекс
            RxZallaTixEvents.QuickPayFailedPaymentEvents
                .WhereNotNull()
                .GroupBy(failedPayment => failedPayment.OrderId).SelectMany(order => order.Throttle(500.Milliseconds()))
                .Subscribe(ErrorHandler)
                .DisposeWith(_disposable);
        }
        
        /// <summary>
        /// Метод сохранения данных о неуспешном платеже Яндекс.Пэй
        /// </summary>
        /// <param name="e"> Событие неуспешного платежа </param>
        private void ErrorHandler(YandexQuickPayFailedPaymentEvent e)
        {
            // The tag is "YA.PAY.ERROR." followed by the reason code, so code 5 gives
            // "YA.PAY.ERROR.5". The same tag is deleted and then added.
            Log.Information("QuickPay Failed Payment Event: {@e}", e);
            
            // Получение заказа, если он есть в оперативной памяти
            var order = PluginContext.Operations.TryGetOrderById(e.OrderId);
            // Only orders held in memory are found. With no order or no checkin data, nothing is
            // tagged.
            if (order is null)
                return;
            
            // Получение данных чекина
            var checkinData = order.GetCheckinData();
            if (checkinData is null)
                return;

            // Удаление у пользователя тега об ошибке платежа
            PluginContext.UserClient.DeleteUserTags(
                new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, checkinData.UserPhone), 
                _params,
                new List<string> { $"YA.PAY.ERROR.{e.FailedReasonCode}" });
            
            // Добавление тега об ошибке платежа
            PluginContext.UserClient.AddUserTags(
                new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, checkinData.UserPhone), 
                _params,
                new List<string> { $"YA.PAY.ERROR.{e.FailedReasonCode}" });
        }
        
        public void Dispose()
        {
            _disposable?.Dispose();
        }
    }
}
