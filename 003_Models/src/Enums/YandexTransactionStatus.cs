namespace ZallaTix.Sdk.Enums
{
    /// <summary>Where a payment of the processor stands.</summary>
    public enum YandexTransactionStatus
    {
        New,
        Create,
        Processing,
        Rollback,
        Completed,
        Failed
    }
}
