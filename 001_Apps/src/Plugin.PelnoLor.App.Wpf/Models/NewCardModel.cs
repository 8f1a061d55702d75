/*
 * Issues a loyalty card. The cashier enters a phone and a card number, and Issue registers one
 * guest under both ids through the inherited CreateGuest, which also checks that guest in to the
 * order.
 */
using System;
using System.Collections.Generic;
using Clients.PelnoLor.Params;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    /// <summary>A new loyalty card issued to a guest: the guest registered with the phone and the card's number.</summary>
    internal sealed class NewCardModel : NewGuestModel
    {
        private string _cardNumber;

        public NewCardModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
            : base(orderId, viewManager, onError, operationService)
        {
        }

        public string CardNumber
        {
            get => _cardNumber;
            // SetInput trims the value, but unlike Phone no '+' is removed from it.
            set => SetInput(ref _cardNumber, value, nameof(CardNumber));
        }

        public void Issue() => RunLoadingOperation(() =>
        {
            // When PelnoLor refuses, CreateGuest has already shown an error and returns null, so
            // the window stays as it is; the guest info window opens only on success.
            if (CreateGuest(new Dictionary<UserIdParam, object> { { UserIdParam.Phone, Phone }, { UserIdParam.Barcode, CardNumber } }) != null)
                ShowGuestInfo();
        });
    }
}
