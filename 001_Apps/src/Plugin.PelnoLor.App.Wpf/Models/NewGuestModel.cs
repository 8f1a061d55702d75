using System;
using System.Collections.Generic;
using Clients.PelnoLor.Enums;
using Clients.PelnoLor.Models;
using Clients.PelnoLor.Params;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    /// <summary>A new guest registered in PelnoLor with the phone entered, and checked in to the order.</summary>
    internal abstract class NewGuestModel : OrderWindowModel
    {
        private string _phone;

        protected NewGuestModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
            : base(orderId, viewManager, onError, operationService)
        {
        }

        public string Phone
        {
            get => _phone;
            set => SetInput(ref _phone, value?.Replace("+", string.Empty), nameof(Phone));
        }

        /// <summary>The guest created with these ids and checked in to the order; null where PelnoLor refused.</summary>
        protected UserData CreateGuest(Dictionary<UserIdParam, object> userIds)
        {
            var created = PluginContext.UserClient.CreateUser(userIds).Data;
            if (created == null || created.Status != PelnoLorStatus.Ok)
            {
                OperationService.AddErrorMessage(created?.Message ?? $"Не удалось зарегистрировать гостя {Phone}");
                return null;
            }

            OperationService.GetOrderById(OrderId).SetCheckInByHand(true, OperationService)
                .SetCheckinData(CheckinData.Parse(created), OperationService);
            return created;
        }
    }
}
