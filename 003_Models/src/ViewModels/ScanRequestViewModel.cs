using ReactiveUI;

namespace ZallaTix.Sdk.ViewModels
{
    /// <summary>The window that asks the cashier to scan the guest's QuickPay code.</summary>
    public class ScanRequestViewModel : ReactiveObject
    {
        private string _scannedText;

        public string ScannedText
        {
            get => _scannedText;
            set => this.RaiseAndSetIfChanged(ref _scannedText, value);
        }
    }
}
