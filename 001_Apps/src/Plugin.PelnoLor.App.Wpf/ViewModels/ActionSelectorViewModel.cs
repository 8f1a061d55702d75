/*
 * The loyalty program window's view model. Each button records itself as the last one pressed,
 * raises a change notice, and then calls the model's navigation. Scanned barcodes are passed
 * straight to the model.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Interfaces;
using Plugin.PelnoLor.App.Wpf.Models;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    /// <summary>The loyalty program window: what the cashier does for the guest of the order.</summary>
    public sealed class ActionSelectorViewModel : BaseViewModel, IBarcodeScannedHandler
    {
        /// <summary>
        /// LastPressedButton starts as None, the enum's default value, until any button is pressed.
        /// </summary>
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

        /// <summary>
        /// The button is recorded and announced before the action runs, so the window's state shows
        /// the press even if the action opens another window.
        /// </summary>
        private RelayCommand Pressed(ActionSelectorButton button, Action action) => new RelayCommand(() =>
        {
            SetLastPressedButton(button);
            action();
        });

        /// <summary>
        /// These getters build a new command on every read, each bound to the model's method.
        /// </summary>
        public RelayCommand CheckinCommand => Pressed(ActionSelectorButton.Checkin, Model.GoToCheckInPopUp);
        public RelayCommand RegistrationCommand => Pressed(ActionSelectorButton.Registration, Model.GoToRegistrationPopUp);
        public RelayCommand NewCardCommand => Pressed(ActionSelectorButton.NewCard, Model.GoToNewCardPopUp);
        public RelayCommand PromocodeCommand => Pressed(ActionSelectorButton.Promocode, Model.GoToPromocodePopUp);
        /// <summary>
        /// ToOrder and Close do not change LastPressedButton.
        /// </summary>
        public RelayCommand ToOrderCommand => new RelayCommand(Model.ToOrder);
        public RelayCommand CloseCommand => new RelayCommand(Model.Close);

        /// <summary>
        /// This makes the window a scan handler, so PluginWindow.Bind hooks a barcode scanner to it
        /// once the window is initialised.
        /// </summary>
        public void OnBarcodeScanned(string value) => Model.OnBarcodeScanned(value);
    }
}
