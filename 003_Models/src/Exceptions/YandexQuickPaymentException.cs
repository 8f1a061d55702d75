using System;

namespace ZallaTix.Sdk.Exceptions
{
    public class YandexQuickPaymentException : Exception
    {
        public string FailedReasonCode { get; }
        
        public YandexQuickPaymentException() { }

        public YandexQuickPaymentException(string message) : base(message) { }

        public YandexQuickPaymentException(string message, Exception inner) : base(message, inner) { }
        
        public YandexQuickPaymentException(string failedReasonCode, string message) : base(message)
        {
            FailedReasonCode = failedReasonCode;
        }

        public YandexQuickPaymentException(string failedReasonCode, string message, Exception inner) : base(message, inner)
        {
            FailedReasonCode = failedReasonCode;
        }
    }
}
