/*
 * Backs a popup that identifies a guest for an order by phone or card number, typed or scanned.
 * Construction seeds the phone field with the country code. It then pre-fills phone or card from
 * check-in data already stored on the order. The Phone and CardNumber setters keep the two inputs
 * exclusive by toggling their enabled flags and clearing the other field. GoToUserInfo looks the
 * guest up through PluginContext.UserClient, writes the result onto the order and opens the guest
 * info view. OnBarcodeScanned either hands quick check-in codes to QuickCheckinHelper or fills a
 * field and marks the entry as scanned.
 */
using Clients.PelnoLor.Params;
using Plugin.PelnoLor.App.Extensions;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Validators;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Interfaces;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    class GuestCheckinModel : BaseModel
    {
        private string _phone = string.Empty;
        private string _cardNumber = string.Empty;
        private Guid _orderId;
        private bool _isPhoneEnabled = true;
        private bool _isCardNumberEnabled = true;
        /// <summary>
        /// Every Phone or CardNumber assignment sets this back to true, and so does a failed
        /// GoToUserInfo. Only OnBarcodeScanned sets it false, when the scanned value ended up in a
        /// field. GoToUserInfo passes it to SetCheckInByHand and uses it to decide whether
        /// _lastBarcodeScanned is stored.
        /// </summary>
        public bool _checkInByHand = true;

        private readonly Action<Exception> _onError;
        private readonly IOperationService _operationService;

        /// <summary>
        /// Raw value of the latest scan, recorded before any validation, so it may hold a value
        /// that matched no validator.
        /// </summary>
        public string _lastBarcodeScanned;

        public IViewManager _viewManager;

        public IViewManager ViewManager
        {
            get => _viewManager;
            set
            {
                if (value != _viewManager)
                {
                    _viewManager = value;
                    OnPropertyChanged(nameof(ViewManager));
                }
            }
        }

        public GuestCheckinModel() { }

        public GuestCheckinModel(
            Guid orderId,
            IViewManager viewManager,
            Action<Exception> onError,
            IOperationService operationService
        )
        {
            _operationService = operationService;
            _orderId = orderId;
            ViewManager = viewManager;
            _onError = onError;

            // These assignments run the setters. An empty phone falls into the Phone setter's
            // under-9-characters branch and becomes the country code without '+'.
            Phone = string.Empty;
            CardNumber = string.Empty;
            RunLoadingOperation(LoadCheckinData);
        }

        /// <summary>
        /// A stored phone wins over a stored OriginId, which is shown as the card number; with
        /// neither, the fields keep their defaults. Any exception is logged and swallowed, so the
        /// popup opens without pre-filled data.
        /// </summary>
        public void LoadCheckinData()
        {
            IOrder order = null;

            try
            {
                order = PluginContext.Operations.GetOrderById(_orderId);
                CheckinData checkinData = order.GetCheckinData();

                if (checkinData != null)
                {
                    if (!string.IsNullOrWhiteSpace(checkinData.UserPhone))
                    {
                        // CultureKey is updated before Phone is assigned, and only when a view
                        // model is already attached.
                        if (ViewModel != null)
                        {
                            ViewModel.CultureKey = PhoneHelper.GetCultureKeyFromPhone(checkinData.UserPhone);
                        }
                        Phone = checkinData.UserPhone;
                    }
                    else if (!string.IsNullOrWhiteSpace(checkinData.OriginId))
                    {
                        CardNumber = checkinData.OriginId;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"An error occurred while loading user data attached to order {{OrderNum}}:{{OrderId}}: {{ErrorMessage}}", order?.Number, order?.Id, ex.Message);
            }
        }

        /// <summary>
        /// Strips every '+' and, when the rest fails PhoneValidator, prepends the configured
        /// country's code. Example: with code C, an input '123' that fails validation becomes C +
        /// '123'; a valid input is returned as is, minus '+'.
        /// </summary>
        string TryPhoneNormalize(string value)
        {
            var clearPhone = value.Replace("+", "");
            var res = new PhoneValidator().Validate(clearPhone);

            if (!res.IsValid)
            {
                return PhoneHelper.GetPhoneCode(_operationService, PluginContext.Config.Country) + clearPhone;
            }

            return clearPhone;
        }

        public string Phone
        {
            get => _phone;

            set
            {
                // A null assignment is ignored entirely: no normalization, no flag changes and no
                // notification.
                if (value == null)
                {
                    return;
                }

                var phoneNormalized = TryPhoneNormalize(value);

                // Anything that normalizes to fewer than 9 characters, including empty input, is
                // reset to the bare country code without '+'.
                if (phoneNormalized.Length < 9)
                {
                    phoneNormalized = PhoneHelper.GetPhoneCode(_operationService, PluginContext.Config.Country).Replace("+", "");
                }

                // A value in PhoneHelper.RealCodes counts as no phone entered, as in GoToUserInfo.
                // Both inputs are enabled, and the value is stored and announced even if
                // unchanged.
                if (PhoneHelper.RealCodes.Contains(phoneNormalized))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
                else
                {
                    // An unchanged real number returns here, so repeated identical assignments do
                    // not clear the card or reset _checkInByHand.
                    if (_phone.Equals(phoneNormalized))
                    {
                        return;
                    }

                    // A real number locks the card input and clears any card number, so only one
                    // identifier is in use.
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = false;
                    CardNumber = string.Empty;
                }

                _phone = phoneNormalized;
                _checkInByHand = true;
                OnPropertyChanged(nameof(Phone));
            }
        }


        public string CardNumber
        {
            get => _cardNumber;

            set
            {
                // An unchanged value returns without touching the flags or _checkInByHand.
                if (_cardNumber.Equals(value))
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(value))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
                else
                {
                    // A non-empty card first resets Phone through its own setter, which normalizes
                    // an empty value to the bare country code. The phone input is locked
                    // afterwards, so the final enabled state comes from this branch.
                    Phone = string.Empty;
                    IsPhoneEnabled = false;
                    IsCardNumberEnabled = true;
                }

                _cardNumber = value;
                _checkInByHand = true;
                OnPropertyChanged(nameof(CardNumber));
            }
        }

        public bool IsPhoneEnabled
        {
            get => _isPhoneEnabled;
            set
            {
                if (!_isPhoneEnabled.Equals(value))
                {
                    _isPhoneEnabled = value;
                    OnPropertyChanged(nameof(IsPhoneEnabled));
                }
            }
        }

        public bool IsCardNumberEnabled
        {
            get => _isCardNumberEnabled;
            set
            {
                if (!_isCardNumberEnabled.Equals(value))
                {
                    _isCardNumberEnabled = value;
                    OnPropertyChanged(nameof(IsCardNumberEnabled));
                }
            }
        }


        public void GoToBackPopUp()
        {
            PluginContext.ViewSession.ShowView(
                () => ActionSelectorView.Generator(
                _orderId,
                ViewManager,
                _onError,
                _operationService
                ));
        }

        /// <summary>
        /// Reports cancellation to the caller by passing an OperationCanceledException to _onError.
        /// The finally closes the view session even if that callback throws.
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Looks the guest up by phone when Phone holds more than a bare code, otherwise by card
        /// barcode. When neither is set, it shows an error and stays on the popup. Views are only
        /// switched after a successful lookup and order update.
        /// </summary>
        public void GoToUserInfo()
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    var order = PluginContext.Operations.GetOrderById(_orderId);
                    SetLoadingMessage(CultureHelper.GetCultureString("string_request_information_about_guest"));
                    if (!PhoneHelper.RealCodes.Contains(Phone))
                    {
                        var userDataResult = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, Phone));
                        var userData = userDataResult.Data;
                        // A missing reply or any status other than Ok stops here with an error,
                        // and the order is left unchanged.
                        if (userData == null || userData.Status != Clients.PelnoLor.Enums.PelnoLorStatus.Ok)
                        {
                            PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_phone_number_info"), Phone));
                            return;
                        }

                        // SetCheckInByHand returns the order instance used for the remaining
                        // steps, including the view switch.
                        order = order.SetCheckInByHand(_checkInByHand, _operationService);
                        // The barcode argument is null for manual entry and _lastBarcodeScanned
                        // for scanned entry.
                        order.SetCheckinData(CheckinData.Parse(userData), _operationService, _checkInByHand ? null : _lastBarcodeScanned);

                        // [873086] прогрев кэша атрибутов пользователя
                        // 15.07 заявка дополняющая - теперь кэш гостя прогреваем каждый раз при переходе
                        // в карточку гостя
                        Task.Run(() => {
                            // The warm-up runs on a task that is not awaited, so the guest view
                            // opens without waiting for GetUserAttributes.
                            Log.Information("Прогрев кэша атрибутов клиента запущен (окно чекина, перед открытием окна лояльности)");
                            PluginContext.UserClient.GetUserAttributes(Phone);
                        });
                    }
                    else if (!string.IsNullOrWhiteSpace(CardNumber))
                    {
                        var userDataResult = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Barcode, CardNumber));
                        var userData = userDataResult.Data;
                        if (userData == null || userData.Status != Clients.PelnoLor.Enums.PelnoLorStatus.Ok)
                        {
                            PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_card_number_info"), CardNumber));
                            return;
                        }

                        order = order.SetCheckInByHand(_checkInByHand, _operationService);
                        order.SetCheckinData(CheckinData.Parse(userData), _operationService, _checkInByHand ? null : _lastBarcodeScanned);
                    }
                    else
                    {
                        PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_you_must_enter_phone_or_card_number"));
                        return;
                    }

                    SetLoadingMessage(CultureHelper.GetCultureString("string_opening_information_about_guest"));
                    PluginContext.ViewSession.ShowView(
                            () => OrderGuestInfoView.Generator(order.Id, ViewManager, _onError, _operationService)
                        );
                }
                catch (Exception e)
                {
                    // A failure marks the entry as manual again, so a retry stores no scanned
                    // barcode. The popup stays open and shows the exception message.
                    _checkInByHand = true;
                    Log.Error(e, "При переходе на экран с информацией о госте произошел сбой");
                    PluginContext.Operations.AddErrorMessage(e.Message);
                }
            });
        }

        /// <summary>
        /// A code accepted by QuickCheckinValidator bypasses the fields and goes to
        /// QuickCheckinHelper.ScanAndNavigate with a freshly fetched order. Otherwise the value
        /// fills Phone or CardNumber, with phone checked first. A value matching neither validator
        /// changes nothing but _lastBarcodeScanned.
        /// </summary>
        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                _lastBarcodeScanned = value;
                try
                {
                    if (new QuickCheckinValidator().Validate(value).IsValid)
                    {
                        // Пробуем опять найти заказ, вдруг он поменялся
                        var order = _operationService.GetOrderById(_orderId);
                        // If the order can no longer be found, the scan is dropped silently; the
                        // finally block still runs.
                        if (order == null)
                        {
                            return;
                        }
                        QuickCheckinHelper.ScanAndNavigate(value, order, _operationService, ViewManager);
                        return;
                    }

                    if (new PhoneValidator().Validate(value).IsValid)
                    {
                        ViewModel.CultureKey = PhoneHelper.GetCultureKeyFromPhone(value);
                        Phone = value;
                    }
                    else if (new CardNumberValidator().Validate(value).IsValid)
                    {
                        CardNumber = value;
                    }

                    // Phone stores the normalized value, so a scanned phone counts as scanned only
                    // when normalization left it unchanged, for example when there was no '+' to
                    // strip.
                    if (Phone == value || CardNumber == value)
                    {
                        _checkInByHand = false;
                    }

                    return;
                }
                catch (Exception e)
                {
                    Log.Error(e, "An attempt to process the scanned value failed with an error: {ErrorMessage}", e.Message);

                }
                finally
                {
                    // Runs on every path, including the quick check-in return and errors. The
                    // can-execute refresh goes through the window's Dispatcher so the command
                    // re-reads its state on the UI thread.
                    ClearLoadingMessage();
                    ViewModel.Window.Dispatcher.Invoke(() => (ViewModel as GuestCheckinViewModel).GoToUserInfoCommand.RaiseCanExecuteChanged());
                }
            });
        }
    }
}
