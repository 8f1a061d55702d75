/*
 * Backs an editor for the profile of a guest identified by a phone number. Construction fetches
 * the guest's current data through PluginContext.UserClient and fills the editable fields. The
 * user changes them with on-screen keyboards and gender buttons. Save sends all fields back with
 * UpdateUser. On success it closes the session when no order is bound, or writes the returned data
 * onto the order and opens OrderGuestInfoView. The birth date is kept as eight digits in
 * day-month-year order and is converted to year-month-day only when read through CorrectBirthDate.
 */
using Clients.PelnoLor.Enums;
using Clients.PelnoLor.Params;
using Plugin.PelnoLor.App.Extensions;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Interfaces;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Collections.Generic;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    class GuestProfileModel : BaseModel
    {
        #region fields

        private readonly string _phone;
        private string _birthDate = string.Empty;
        /// <summary>
        /// Female is the initial value and also what LoadUserInfo shows when the service returns
        /// the enum's default value.
        /// </summary>
        private Gender _gender = Gender.Female;
        private string _firstName = string.Empty;
        private string _lastName = string.Empty;
        private string _middleName = string.Empty;
        /// <summary>
        /// Null means the editor is not tied to an order; Save then just closes the session after a
        /// successful update.
        /// </summary>
        private Guid? _orderId;

        private readonly IViewManager _viewManager;

        private readonly Action<Exception> _onError;

        private readonly IOperationService _operationService;

        #endregion

        #region properties

        public string BirthDate
        {
            get => _birthDate;
            set
            {
                if (_birthDate != value)
                {
                    _birthDate = value;
                    OnPropertyChanged(nameof(BirthDate));
                }
            }
        }

        public Gender Gender
        {
            get => _gender;
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged(nameof(Gender));
                }
            }
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }

        public string LastName
        {
            get => _lastName;
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged(nameof(LastName));
                }
            }
        }

        public string MiddleName
        {
            get => _middleName;
            set
            {
                if (_middleName != value)
                {
                    _middleName = value;
                    OnPropertyChanged(nameof(MiddleName));
                }
            }
        }

        /// <summary>
        /// Reorders the ddMMyyyy digits by position into yyyy-MM-dd, so '25031990' gives
        /// '1990-03-25'; returns null when empty. Characters past the eighth are ignored. A value
        /// shorter than eight characters throws IndexOutOfRangeException, which IsValidDate
        /// catches.
        /// </summary>
        public string CorrectBirthDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                {
                    return null;
                }

                var day = $"{_birthDate[0]}{_birthDate[1]}";
                var month = $"{_birthDate[2]}{_birthDate[3]}";
                var year = $"{_birthDate[4]}{_birthDate[5]}{_birthDate[6]}{_birthDate[7]}";

                return $"{year}-{month}-{day}";
            }
        }

        /// <summary>
        /// True only for a value of at most eight characters that parses and lies strictly before
        /// the current local time. Example: '31021990' yields '1990-02-31', DateTime.Parse throws
        /// FormatException, so the result is false. '2503199' has seven characters and fails on the
        /// index.
        /// </summary>
        public bool IsValidDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                {
                    return false;
                }

                if (_birthDate.Length > "ddMMyyyy".Length)
                {
                    return false;
                }

                try
                {
                    var data = DateTime.Parse(CorrectBirthDate);
                    var now = DateTimeOffset.Now;

                    return data < now.DateTime;
                }
                catch (IndexOutOfRangeException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        #endregion

        #region ctor
        public GuestProfileModel() { }

        public GuestProfileModel(string phone, Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;
            _viewManager = viewManager;
            // Without a view manager the action selector is shown, but the constructor still
            // stores its arguments and starts loading the guest.
            if (_viewManager == null)
            {
                PluginContext.ViewSession.ShowView(
                () => ActionSelectorView.Generator(
                    (Guid)orderId,
                    viewManager,
                    onError,
                    _operationService
                    ));
            }
            _phone = phone;
            _orderId = orderId;
            _onError = onError;

            RunLoadingOperation(() =>
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_getting_information_about_guest"));
                LoadUserInfo();
            });
        }
        #endregion

        #region methods
        /// <summary>
        /// The keyboard allows 10 characters so a dotted date such as '25.03.1990' fits, and the
        /// dots are stripped to get the stored ddMMyyyy form. A null result keeps the old value. An
        /// invalid date or any exception shows an error and clears the field.
        /// </summary>
        public void ShowBirthDateKeyboard()
        {
            try
            {
                var birthDate = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_date_birth"), BirthDate, 10);

                birthDate = birthDate?.Replace(".", "");

                BirthDate = birthDate ?? BirthDate;

                if (!IsValidDate)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_date_entered"));
                    BirthDate = string.Empty;
                }
            }
            catch (Exception ex)
            {
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_date_entered"));
                Log.Error(ex, ex.Message);
                BirthDate = string.Empty;
            }
        }

        /// <summary>
        /// Input is limited to 25 characters, and the keyboard result is assigned as returned.
        /// Errors are only logged; last name follows the same pattern.
        /// </summary>
        public void ShowFirstNameKeyboard()
        {
            try
            {
                FirstName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_name"), FirstName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void ShowLastNameKeyboard()
        {
            try
            {
                LastName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString("string_enter_guest_last_name"), LastName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void MaleSelect()
        {
            Gender = Gender.Male;
        }

        public void FemaleSelect()
        {
            Gender = Gender.Female;
        }

        /// <summary>
        /// Signals cancellation to the caller through _onError; the session closes in finally even
        /// if the callback throws.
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
        /// Updates the user keyed by the phone given at construction and sends all five fields. The
        /// birth date goes as yyyy-MM-dd, or null when empty. A null reply or non-Ok status shows
        /// an error and keeps the editor open.
        /// </summary>
        public void Save()
        {
            RunLoadingOperation(() =>
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_saving_information_about_guest"));
                var userData = PluginContext.UserClient.UpdateUser(
                        new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone),
                        new Dictionary<UpdateUserParam, object>
                        {
                            { UpdateUserParam.BirthDate, CorrectBirthDate },
                            { UpdateUserParam.LastName, LastName },
                            { UpdateUserParam.FirstName, FirstName },
                            { UpdateUserParam.MiddleName, MiddleName },
                            { UpdateUserParam.Sex, Gender }
                        }
                    )?.Data;

                if (userData == null || userData.Status != Clients.PelnoLor.Enums.PelnoLorStatus.Ok)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_failed_to_save_user_data"));
                    return;
                }

                if (_orderId == null)
                {
                    PluginContext.ViewSession.Close();
                    return;
                }

                // The data returned by UpdateUser is parsed and attached to the order before its
                // guest info view replaces this one.
                var order = PluginContext.Operations.GetOrderById((Guid)_orderId);
                order.SetCheckinData(CheckinData.Parse(userData), _operationService);

                PluginContext.ViewSession.ShowView(
                        () => OrderGuestInfoView.Generator((Guid)_orderId, _viewManager, _onError, _operationService)
                    );
            });

        }

        /// <summary>
        /// Fetches the guest by phone. On a missing reply or non-Ok status it shows an error naming
        /// the phone and leaves every field at its default.
        /// </summary>
        private void LoadUserInfo()
        {
            var userData = PluginContext.UserClient.GetUserInfo(new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, _phone)).Data;

            if (userData == null || userData.Status != Clients.PelnoLor.Enums.PelnoLorStatus.Ok)
            {
                PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_to_get_information_about_user_number"), _phone));
                return;
            }

            // The enum's default value is read as unset and shown as Female.
            Gender = userData.Sex == default(Gender) ? Gender.Female : userData.Sex;
            FirstName = userData.FirstName;
            LastName = userData.LastName;
            MiddleName = userData.MiddleName;
            // Formatted as ddMMyyyy to match what keyboard input becomes after dot removal; a
            // missing date becomes an empty string.
            BirthDate = userData.BirthDate?.ToString("ddMMyyyy") ?? string.Empty;
        }

        #endregion

    }
}
