/*
 * View model for the guest check-in window. It forwards scans and button presses to
 * GuestCheckinModel and enables the lookup only once there is enough input to identify a guest.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Interfaces;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Validators;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    /// <summary>The guest check-in window: the guest's phone or card, typed or scanned.</summary>
    internal sealed class GuestCheckinViewModel : BaseViewModel, IBarcodeScannedHandler
    {
        public GuestCheckinViewModel(GuestCheckinModel model)
        {
            base.Model = model;
            // This command is built once in the constructor, unlike the others. It is enabled when
            // the card number is not blank or the phone passes PhoneValidator, so either way of
            // identifying the guest is enough.
            GoToUserInfoCommand = new RelayCommand(_ => Model.GoToUserInfo(),
                _ => !string.IsNullOrWhiteSpace(Model.CardNumber) || new PhoneValidator().Validate(Model.Phone).IsValid);
        }

        public new GuestCheckinModel Model => base.Model as GuestCheckinModel;

        public RelayCommand GoToUserInfoCommand { get; }
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
        /// <summary>
        /// Closing goes through the model's ClosePopUp and not through the window directly.
        /// </summary>
        public RelayCommand CloseCommand => new RelayCommand(Model.ClosePopUp);

        public void OnBarcodeScanned(string value) => Model.OnBarcodeScanned(value);
    }
}
