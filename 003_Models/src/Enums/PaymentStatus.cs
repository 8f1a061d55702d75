namespace ZallaTix.Sdk.Enums
{
    /// <summary>The payment status of a QuickPay order.</summary>
    public enum PaymentStatus
    {
        PENDING,
        AUTHORIZED,
        CAPTURED,
        COMPLETED,
        VOIDED,
        REFUNDED,
        PARTIALLY_REFUNDED,
        FAILED
    }
}
