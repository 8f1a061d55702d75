namespace ZallaTix.Sdk.Enums
{
    public enum OperationType
    {
        AUTHORIZE,
        CAPTURE,
        REFUND,
        VOID
    }

    /// <summary>The status of one QuickPay operation.</summary>
    public enum Status
    {
        PENDING,
        SUCCESS,
        FAIL
    }
}
