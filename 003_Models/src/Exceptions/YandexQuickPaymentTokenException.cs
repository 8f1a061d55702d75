/*
 * Exception marking a payment-token failure; GetPaymentPipeline retries the payment and removes
 * the stored token whenever this type is thrown or attached to a failed transaction.
 */
using System;

namespace ZallaTix.Sdk.Exceptions
{
    public class YandexQuickPaymentTokenException : Exception
    {
        public YandexQuickPaymentTokenException() { }

        public YandexQuickPaymentTokenException(string message) : base(message) { }

        public YandexQuickPaymentTokenException(string message, Exception inner) : base(message, inner) { }
    }
}
