namespace ZallaTix.Sdk.Interfaces
{
    /// <summary>The QuickPay windows; each throws CancellationOperationException when the cashier cancels.</summary>
    public interface IYPayViewService
    {
        /// <summary>Asks the cashier to scan the guest's QuickPay code and returns what was scanned.</summary>
        string ShowScanRequestHandlingView();

        /// <summary>Asks the cashier to confirm the QuickPay payment.</summary>
        void ShowPaymentConfirmView();
    }
}
