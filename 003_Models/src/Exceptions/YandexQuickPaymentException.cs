/*
 * Payment exception that carries a string failure code next to the message; the constants supply
 * the known codes, and FailedReasonCode stays null for constructors that take no code.
 */
using System;

namespace ZallaTix.Sdk.Exceptions
{
    public class YandexQuickPaymentException : Exception
    {
        /// <summary>
        /// nameof makes each constant equal to its own identifier, so CONNECTION_ERROR holds the
        /// string "CONNECTION_ERROR".
        /// </summary>
        public const string PAYMENT_RETRY_LIMIT_EXCEEDED = nameof(PAYMENT_RETRY_LIMIT_EXCEEDED);
        public const string CONNECTION_ERROR = nameof(CONNECTION_ERROR);
        public const string INVALID_PAYMENT_TOKEN = nameof(INVALID_PAYMENT_TOKEN);
        public const string INVALID_ROLLBACK = nameof(INVALID_ROLLBACK);
        public const string INVALID_PAYMENT = nameof(INVALID_PAYMENT);
        public const string UNKNOWN = nameof(UNKNOWN);

        public string FailedReasonCode { get; }
        
        public YandexQuickPaymentException() { }

        public YandexQuickPaymentException(string message) : base(message) { }

        public YandexQuickPaymentException(string message, Exception inner) : base(message, inner) { }
        
        /// <summary>
        /// The code comes before the message in this overload; because both are strings, swapping
        /// them still compiles, and the code then ends up as the message.
        /// </summary>
        public YandexQuickPaymentException(string code, string message) : base(message)
        {
            FailedReasonCode = code;
        }

        public YandexQuickPaymentException(string failedReasonCode, string message, Exception inner) : base(message, inner)
        {
            FailedReasonCode = failedReasonCode;
        }
    }
}
