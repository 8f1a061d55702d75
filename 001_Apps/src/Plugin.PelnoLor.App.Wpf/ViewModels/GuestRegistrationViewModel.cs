/*
 * View model for guest registration by phone. A code is sent first and the guest is then
 * registered with it; each command is enabled only when its own input is present.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Validators;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    internal sealed class GuestRegistrationViewModel : BaseViewModel
    {
        public GuestRegistrationViewModel(GuestRegistrationModel model)
        {
            base.Model = model;
        }

        public new GuestRegistrationModel Model => base.Model as GuestRegistrationModel;

        /// <summary>
        /// Sending a code needs a phone that passes PhoneValidator.
        /// </summary>
        public RelayCommand SendCodeCommand => new RelayCommand(_ => Model.SendCode(), _ => new PhoneValidator().Validate(Model.Phone).IsValid);
        /// <summary>
        /// Registering only needs a non-blank code; the phone is not checked again here.
        /// </summary>
        public RelayCommand RegisterCommand => new RelayCommand(_ => Model.Register(), _ => !string.IsNullOrWhiteSpace(Model.Code));
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
    }
}
