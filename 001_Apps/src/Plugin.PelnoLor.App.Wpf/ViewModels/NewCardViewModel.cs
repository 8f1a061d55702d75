/*
 * View model for the new card window. Issuing is passed to NewCardModel, and it is enabled only
 * while both inputs are valid.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Validators;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    internal sealed class NewCardViewModel : BaseViewModel
    {
        public NewCardViewModel(NewCardModel model)
        {
            base.Model = model;
        }

        public new NewCardModel Model => base.Model as NewCardModel;

        /// <summary>
        /// Both validators must pass, for example a valid phone together with a blank card number
        /// keeps the button disabled.
        /// </summary>
        public RelayCommand IssueCommand => new RelayCommand(_ => Model.Issue(), _ => new PhoneValidator().Validate(Model.Phone).IsValid && new CardNumberValidator().Validate(Model.CardNumber).IsValid);
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
    }
}
