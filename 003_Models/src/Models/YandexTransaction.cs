/*
 * Mutable state of one payment attempt that Pay passes through the create, status-check and
 * rollback steps. Each step updates Status, ReasonCode and Exception and returns the same object.
 */
using System;
using ZallaTix.Sdk.Enums;
using ZallaTix.Sdk.Exceptions;

namespace ZallaTix.Sdk.Models
{
    public class YandexTransaction
    {
        public string? TransactionId { get; set; }

        public YandexTransactionStatus Status { get; set; }

        public Exception? Exception { get; set; }

        public string? Message { get; set; }

        public string? ReasonCode { get; set; }
        
        public Guid OrderId { get; set; }

        public decimal Sum { get; set; }

        public int RetryCount { get; set; }
        
        public string? PaymentToken { get; set; }
    }
}
