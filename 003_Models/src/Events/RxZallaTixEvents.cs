using System;
using System.Reactive.Subjects;
using ZallaTix.Sdk.Models.Events;

namespace ZallaTix.Sdk.Events
{
    /// <summary>
    /// Process-wide static hub, so every subscriber in the process sees every published event.
    /// </summary>
    public static class RxZallaTixEvents
    {
        /// <summary>
        /// Подписка на событие ошибки платежа у квикпая.
        /// </summary>
        public static ISubject<YandexQuickPayFailedPaymentEvent>
            QuickPayFailedPaymentEvents = new Subject<YandexQuickPayFailedPaymentEvent>();
        
        /// <summary>
        /// Опубликовать событие ошибки платежа у квикпая.
        /// </summary>
        public static void Publish(this ISubject<YandexQuickPayFailedPaymentEvent> handler, Guid orderId, string failedReasonCode)
        {
            // Subscribers run synchronously inside this call, on the publisher's thread.
            handler.OnNext(new YandexQuickPayFailedPaymentEvent
            {
                OrderId = orderId,
                FailedReasonCode = failedReasonCode
            });
        }
    }
}
