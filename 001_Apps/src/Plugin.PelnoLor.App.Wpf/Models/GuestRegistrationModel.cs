/*
 * Registers a guest in two steps: SendCode has PelnoLor text an SMS code to the phone entered and
 * keeps that code and phone, then Register checks the typed code against them, creates and checks
 * in the guest, and opens the guest's profile in the view session. Both steps run through
 * RunLoadingOperation, away from the window.
 */
using System;
using System.Collections.Generic;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Params;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    /// <summary>A new guest registered by phone, confirmed with the SMS code that PelnoLor sends, then profiled.</summary>
    internal sealed class GuestRegistrationModel : NewGuestModel
    {
        private string _code;
        /// <summary>
        /// Kept from SendCode so that Register refuses a code typed for another phone, or typed
        /// before any code was sent.
        /// </summary>
        private string _sentCode;
        private string _sentPhone;

        public GuestRegistrationModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
            : base(orderId, viewManager, onError, operationService)
        {
        }

        public string Code
        {
            get => _code;
            set => SetInput(ref _code, value, nameof(Code));
        }

        public void SendCode() => RunLoadingOperation(() =>
        {
            _sentPhone = Phone;
            // Null where the request failed or PelnoLor returned no code; an error is shown and
            // Register then refuses every code.
            _sentCode = PluginContext.Kernel.Get<ISenderClient>().SendSmsCode(Phone).Data?.SmsCode;
            if (_sentCode == null)
                OperationService.AddErrorMessage($"Не удалось отправить SMS-код на номер {Phone}");
            else
                ViewModel.Window.Dispatcher.Invoke(() => NotificationPopupView.Generator($"SMS-код отправлен на номер {Phone}").ShowDialog());
        });

        public void Register() => RunLoadingOperation(() =>
        {
            if (_sentCode == null || Code != _sentCode || Phone != _sentPhone)
            {
                OperationService.AddErrorMessage("Неверный SMS-код");
                return;
            }

            // Copied so that the profile opens for the phone that was registered, even if the
            // field changes before the view is built.
            var phone = Phone;
            if (CreateGuest(new Dictionary<UserIdParam, object> { { UserIdParam.Phone, phone } }) != null)
                PluginContext.ViewSession.ShowView(() => GuestProfileView.Generator(phone, OrderId, ViewManager, OnError, OperationService));
        });
    }
}
