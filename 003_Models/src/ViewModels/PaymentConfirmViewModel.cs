using ReactiveUI;

namespace ZallaTix.Sdk.ViewModels
{
    /// <summary>The window that asks the cashier to confirm the QuickPay payment.</summary>
    public class PaymentConfirmViewModel : ReactiveObject
    {
        public string Message => "Гость оплачивает заказ через ZallaTix. Добавить оплату?";
    }
}
