namespace ZallaTix.Sdk.Enums
{
    /// <summary>The status of one QuickPay operation.</summary>
    public enum Status
    {
        PENDING,
        SUCCESS,
        FAIL
    }
}
