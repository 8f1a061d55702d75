namespace ZallaTix.Sdk.Interfaces
{
    /// <summary>A QuickPay payment on an order.</summary>
    public interface IYPayPayment
    {
    }
}
