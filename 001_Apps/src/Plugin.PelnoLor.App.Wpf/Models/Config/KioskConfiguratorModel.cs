/*
 * Produces the kiosk code from the settings it is given. It first logs in with them, and only if
 * that succeeds encodes the settings as Base64 of their JSON and renders that text as a QR image.
 * The work runs through RunLoadingOperation, off the window thread, so the window shows loading
 * meanwhile. IsSuccess both shows the outcome and disables retrying once it is true. The settings
 * button shows the settings window in the view session, which replaces this window.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Views.Config;
using QRCoder;

namespace Plugin.PelnoLor.App.Wpf.Models.Config
{
    /// <summary>
    /// The code that sets a self-service kiosk up for this store department: the PelnoLor settings that it logs in
    /// with, checked first, as text and as a QR image.
    /// </summary>
    internal sealed class KioskConfiguratorModel : BaseModel
    {
        private BitmapImage _qrCode;
        private string _kioskCode;
        private bool _isSuccess;

        /// <summary>The settings that passed the check of the PelnoLor settings window.</summary>
        internal PelnoLorConfig Config { get; set; }

        public BitmapImage QRCode
        {
            get => _qrCode;
            set
            {
                _qrCode = value;
                OnPropertyChanged(nameof(QRCode));
            }
        }

        public string KioskCode
        {
            get => _kioskCode;
            set
            {
                _kioskCode = value;
                OnPropertyChanged(nameof(KioskCode));
            }
        }

        public bool IsSuccess
        {
            get => _isSuccess;
            set
            {
                _isSuccess = value;
                OnPropertyChanged(nameof(IsSuccess));
            }
        }

        public bool CanRetry(object parameter) => !IsSuccess;

        public void CreateCode(object parameter) => RunLoadingOperation(() =>
        {
            IsSuccess = PelnoLorConfiguratorModel.LogsIn(Config);
            if (!IsSuccess)
                return;
            // The whole serialized config becomes the code, so the kiosk gets the same settings
            // that just logged in.
            KioskCode = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Config)));
            // Error correction level Q, 10 pixels per module.
            var png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(KioskCode, QRCodeGenerator.ECCLevel.Q)).GetGraphic(10);
            var image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(png);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            // OnLoad reads the stream fully at EndInit, and freezing lets the window's thread use
            // an image built on a pool thread.
            image.Freeze();
            QRCode = image;
        });

        public void OpenPelnoLorConfiguration(object parameter) =>
            PluginContext.ViewSession.ShowView(() => PelnoLorConfiguratorView.Generator(null));
    }
}
