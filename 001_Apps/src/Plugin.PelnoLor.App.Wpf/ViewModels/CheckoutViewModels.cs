using System;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Interfaces;
using Plugin.PelnoLor.App.Wpf.Models;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    /// <summary>The loyalty program window: what the cashier does for the guest of the order.</summary>
    public sealed class ActionSelectorViewModel : BaseViewModel, IBarcodeScannedHandler
    {
        public enum ActionSelectorButton
        {
            None,
            Checkin,
            Registration,
            NewCard,
            Promocode
        }

        public ActionSelectorViewModel(ActionSelectorModel model)
        {
            base.Model = model;
        }

        public new ActionSelectorModel Model => base.Model as ActionSelectorModel;

        public ActionSelectorButton LastPressedButton { get; private set; }

        public void SetLastPressedButton(ActionSelectorButton button)
        {
            LastPressedButton = button;
            RaisePropertyChanged(nameof(LastPressedButton));
        }

        private RelayCommand Pressed(ActionSelectorButton button, Action action) => new RelayCommand(() =>
        {
            SetLastPressedButton(button);
            action();
        });

        public RelayCommand CheckinCommand => Pressed(ActionSelectorButton.Checkin, Model.GoToCheckInPopUp);
        public RelayCommand RegistrationCommand => Pressed(ActionSelectorButton.Registration, Model.GoToRegistrationPopUp);
        public RelayCommand NewCardCommand => Pressed(ActionSelectorButton.NewCard, Model.GoToNewCardPopUp);
        public RelayCommand PromocodeCommand => Pressed(ActionSelectorButton.Promocode, Model.GoToPromocodePopUp);
        public RelayCommand ToOrderCommand => new RelayCommand(Model.ToOrder);
        public RelayCommand CloseCommand => new RelayCommand(Model.Close);

        public void OnBarcodeScanned(string value) => Model.OnBarcodeScanned(value);
    }

    /// <summary>The guest check-in window: the guest's phone or card, typed or scanned.</summary>
    internal sealed class GuestCheckinViewModel : BaseViewModel, IBarcodeScannedHandler
    {
        public GuestCheckinViewModel(GuestCheckinModel model)
        {
            base.Model = model;
            GoToUserInfoCommand = new RelayCommand(_ => Model.GoToUserInfo(),
                _ => !string.IsNullOrWhiteSpace(Model.CardNumber) || Model.Phone?.Length > 9);
        }

        public new GuestCheckinModel Model => base.Model as GuestCheckinModel;

        public RelayCommand GoToUserInfoCommand { get; }
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
        public RelayCommand CloseCommand => new RelayCommand(Model.ClosePopUp);

        public void OnBarcodeScanned(string value) => Model.OnBarcodeScanned(value);
    }

    internal sealed class GuestProfileViewModel : BaseViewModel
    {
        public GuestProfileViewModel(GuestProfileModel model)
        {
            base.Model = model;
        }

        public new GuestProfileModel Model => base.Model as GuestProfileModel;

        public RelayCommand FirstNameCommand => new RelayCommand(Model.ShowFirstNameKeyboard);
        public RelayCommand LastNameCommand => new RelayCommand(Model.ShowLastNameKeyboard);
        public RelayCommand BirthDateCommand => new RelayCommand(Model.ShowBirthDateKeyboard);
        public RelayCommand MaleCommand => new RelayCommand(Model.MaleSelect);
        public RelayCommand FemaleCommand => new RelayCommand(Model.FemaleSelect);
        public RelayCommand SaveCommand => new RelayCommand(Model.Save);
        public RelayCommand CloseCommand => new RelayCommand(Model.ClosePopUp);
    }

    internal sealed class OrderGuestInfoViewModel : BaseViewModel
    {
        public OrderGuestInfoViewModel(OrderGuestInfoModel model)
        {
            base.Model = model;
        }

        public new OrderGuestInfoModel Model => base.Model as OrderGuestInfoModel;

        public RelayCommand ProfileCommand => new RelayCommand(Model.GoToProfile);
        public RelayCommand PromocodeCommand => new RelayCommand(Model.GoToPromocode);
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
        public RelayCommand ToOrderCommand => new RelayCommand(Model.ToOrder);
    }

    internal sealed class UsePromocodeViewModel : BaseViewModel
    {
        public UsePromocodeViewModel(UsePromocodeModel model)
        {
            base.Model = model;
        }

        public new UsePromocodeModel Model => base.Model as UsePromocodeModel;

        public RelayCommand ApplyCommand => new RelayCommand(_ => Model.Apply(), _ => !string.IsNullOrWhiteSpace(Model.Promocode));
        public RelayCommand BackCommand => new RelayCommand(Model.Back);
    }

    internal sealed class PromocodeResultViewModel : BaseViewModel
    {
        public PromocodeResultViewModel(BaseModel model)
        {
            base.Model = model;
        }

        public RelayCommand BackCommand => new RelayCommand(() => (Model as ErrorPromocodeModel)?.GoToBackPopUp());
        public RelayCommand OkCommand => new RelayCommand(() => (Model as SuccessfulPromocodModel)?.Continue());
    }

    internal sealed class GuestRegistrationViewModel : BaseViewModel
    {
        public GuestRegistrationViewModel(GuestRegistrationModel model)
        {
            base.Model = model;
        }

        public new GuestRegistrationModel Model => base.Model as GuestRegistrationModel;

        public RelayCommand SendCodeCommand => new RelayCommand(_ => Model.SendCode(), _ => Model.Phone?.Length > 9);
        public RelayCommand RegisterCommand => new RelayCommand(_ => Model.Register(), _ => !string.IsNullOrWhiteSpace(Model.Code));
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
    }

    internal sealed class NewCardViewModel : BaseViewModel
    {
        public NewCardViewModel(NewCardModel model)
        {
            base.Model = model;
        }

        public new NewCardModel Model => base.Model as NewCardModel;

        public RelayCommand IssueCommand => new RelayCommand(_ => Model.Issue(), _ => Model.Phone?.Length > 9 && Model.CardNumber?.Length == 10);
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
    }

    internal sealed class NotificationPopupViewModel : BaseViewModel
    {
        public NotificationPopupViewModel(NotificationPopupModel model)
        {
            base.Model = model;
        }

        public RelayCommand CloseCommand => new RelayCommand(() => Window.Close());
    }
}
