namespace Plugin.PelnoLor.App.Wpf.Interfaces
{
    /// <summary>A window that takes the barcodes scanned while it is open.</summary>
    public interface IBarcodeScannedHandler
    {
        /// <summary>
        /// Values from WindowBarcodeScanner are trimmed, non-null and at least three characters
        /// long.
        /// </summary>
        void OnBarcodeScanned(string value);
    }
}
