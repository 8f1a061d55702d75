/*
 * Passes the guest profile window's buttons to GuestProfileModel: three open keyboards for first
 * name, last name and birth date, two pick the sex, one saves and one closes. The model does the
 * work for all of them.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    internal sealed class GuestProfileViewModel : BaseViewModel
    {
        public GuestProfileViewModel(GuestProfileModel model)
        {
            base.Model = model;
        }

        /// <summary>
        /// This casts the base Model and yields null if Model holds another type.
        /// </summary>
        public new GuestProfileModel Model => base.Model as GuestProfileModel;

        public RelayCommand FirstNameCommand => new RelayCommand(Model.ShowFirstNameKeyboard);
        public RelayCommand LastNameCommand => new RelayCommand(Model.ShowLastNameKeyboard);
        public RelayCommand BirthDateCommand => new RelayCommand(Model.ShowBirthDateKeyboard);
        public RelayCommand MaleCommand => new RelayCommand(Model.MaleSelect);
        public RelayCommand FemaleCommand => new RelayCommand(Model.FemaleSelect);
        public RelayCommand SaveCommand => new RelayCommand(Model.Save);
        public RelayCommand CloseCommand => new RelayCommand(Model.ClosePopUp);
    }
}
