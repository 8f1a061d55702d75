/*
 * Binds the kiosk configuration window to a KioskConfiguratorModel that it creates itself. It
 * exposes the QR code, kiosk code and success flag, plus retry and close commands.
 */
using System.Windows.Media.Imaging;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models.Config;

namespace Plugin.PelnoLor.App.Wpf.ViewModels.Config
{
    internal sealed class KioskConfiguratorViewModel : BaseViewModel
    {
        public new KioskConfiguratorModel Model => base.Model as KioskConfiguratorModel;


        public BitmapImage QRCode 
        {
            get => Model?.QRCode;
            set => Model.QRCode = value;
        }

        public string KioskCode
        {
            // With no model the getters fall back to an empty code and false.
            get => Model?.KioskCode ?? string.Empty;
            set => Model.KioskCode = value;
        }

        public bool IsSuccess
        {
            get => Model?.IsSuccess ?? false;
            set => Model.IsSuccess = value;
        }


        public RelayCommand RetryCommand
        {
            // The model's methods are captured when the property is read, so the retry command and
            // its can-execute check follow the model present at that moment.
            get => new RelayCommand(Model.CreateCode, Model.CanRetry);
        }

        public RelayCommand CloseCommand
        {
            get => new RelayCommand(Model.OpenPelnoLorConfiguration);
        }


        /// <summary>
        /// Creating the model here means Model is never null for the command getters.
        /// </summary>
        public KioskConfiguratorViewModel() : base()
        {
            base.Model = new KioskConfiguratorModel();
        }
    }
}
