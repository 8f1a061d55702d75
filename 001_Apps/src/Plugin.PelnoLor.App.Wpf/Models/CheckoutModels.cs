using System;
using System.Collections.Generic;
using Clients.PelnoLor.Enums;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Models;
using Clients.PelnoLor.Params;
using Ninject;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    /// <summary>What a window of an order's loyalty shares: the order, and the way back to the loyalty program window.</summary>
    public abstract class OrderWindowModel : BaseModel
    {
        protected OrderWindowModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            OrderId = orderId;
            ViewManager = viewManager;
            OnError = onError;
            OperationService = operationService;
        }

        public Guid OrderId { get; }
        protected IViewManager ViewManager { get; }
        protected Action<Exception> OnError { get; }
        protected IOperationService OperationService { get; }

        /// <summary>Keeps what the cashier typed, trimmed, and tells the window.</summary>
        protected void SetInput(ref string field, string value, string propertyName)
        {
            field = value?.Trim();
            OnPropertyChanged(propertyName);
        }

        protected CheckinData CheckinData => OperationService.GetOrderById(OrderId).GetCheckinData(OperationService);

        public void GoToBackPopUp() =>
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(OrderId, ViewManager, OnError, OperationService));

        protected void ShowGuestInfo() =>
            PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(OrderId, ViewManager, OnError, OperationService));
    }

    /// <summary>The guest checked in to the order, the promocode and their actions.</summary>
    internal sealed class OrderGuestInfoModel : OrderWindowModel
    {
        public OrderGuestInfoModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
            : base(orderId, viewManager, onError, operationService)
        {
            Guest = CheckinData;
            var order = operationService.GetOrderById(orderId);
            Promocode = order.GetPromocodeData();
            PromocodeStatus = order.GetPromocodeStatus();
        }

        public CheckinData Guest { get; }
        public string Promocode { get; }
        public PromocodeHelper.PromocodeStatus PromocodeStatus { get; }

        public void GoToProfile() => PluginContext.ViewSession.ShowView(() =>
            GuestProfileView.Generator(Guest?.UserPhone, OrderId, ViewManager, OnError, OperationService));

        public void GoToPromocode() => PluginContext.ViewSession.ShowView(() =>
            UsePromocodeView.Generator(OrderId, ViewManager, OnError, OperationService, WindowsParrent.OrderGuestInfo));

        public void ToOrder() => PluginContext.ViewSession.Close();
    }

    /// <summary>A promocode typed for the order, applied where PelnoLor takes it for the checked-in guest.</summary>
    internal sealed class UsePromocodeModel : OrderWindowModel
    {
        private readonly WindowsParrent _parent;
        private string _promocode;

        public UsePromocodeModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService, WindowsParrent parent)
            : base(orderId, viewManager, onError, operationService)
        {
            _parent = parent;
        }

        public string Promocode
        {
            get => _promocode;
            set => SetInput(ref _promocode, value, nameof(Promocode));
        }

        public void Apply() => RunLoadingOperation(() =>
        {
            var order = OperationService.GetOrderById(OrderId);
            var status = PromocodeHelper.CheckPromocode(Promocode, CheckinData?.UserPhone);
            order.SetPromocodeStatus(status, OperationService);
            if (status == PromocodeHelper.PromocodeStatus.Applied)
            {
                order.SetPromocodeData(Promocode, OperationService);
                PluginContext.ViewSession.ShowView(() => SuccessfulPromocodView.Generator(OrderId, ViewManager, OnError, OperationService, PromocodeAction.Default));
                return;
            }

            var promocode = Promocode;
            PluginContext.ViewSession.ShowView(() => ErrorPromocodeView.Generator(OrderId, ViewManager, OnError, OperationService, promocode, _parent));
        });

        /// <summary>Back to the window that the promocode was typed from.</summary>
        public void Back()
        {
            if (_parent == WindowsParrent.OrderGuestInfo)
                ShowGuestInfo();
            else
                GoToBackPopUp();
        }
    }

    /// <summary>Tells that the promocode or the MTS offer was applied, then goes on to the guest or the loyalty program.</summary>
    internal sealed class SuccessfulPromocodModel : OrderWindowModel
    {
        public SuccessfulPromocodModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService, PromocodeAction action)
            : base(orderId, viewManager, onError, operationService)
        {
            var order = operationService.GetOrderById(orderId);
            Message = action switch
            {
                PromocodeAction.MtsPremium => CultureHelper.GetCultureString("string_mts_pass_applied_successfully"),
                _ => $"{CultureHelper.GetCultureString("string_successfully")}: {order.GetPromocodeData()}"
            };
            ServiceMessage = PromocodeHelper.TryGetServiceMessage(order.GetPromocodeData(), CheckinData?.UserPhone);
        }

        public string Message { get; }
        public string ServiceMessage { get; }

        public void Continue()
        {
            if (CheckinData != null)
                ShowGuestInfo();
            else
                GoToBackPopUp();
        }
    }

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

    /// <summary>A new guest registered by phone, confirmed with the SMS code that PelnoLor sends, then profiled.</summary>
    internal sealed class GuestRegistrationModel : NewGuestModel
    {
        private string _code;
        private string _sentCode;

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
            _sentCode = PluginContext.Kernel.Get<ISenderClient>().SendSmsCode(Phone).Data?.SmsCode;
            if (_sentCode == null)
                OperationService.AddErrorMessage($"Не удалось отправить SMS-код на номер {Phone}");
            else
                ViewModel.Window.Dispatcher.Invoke(() => NotificationPopupView.Generator($"SMS-код отправлен на номер {Phone}").ShowDialog());
        });

        public void Register() => RunLoadingOperation(() =>
        {
            if (_sentCode == null || Code != _sentCode)
            {
                OperationService.AddErrorMessage("Неверный SMS-код");
                return;
            }

            var phone = Phone;
            if (CreateGuest(new Dictionary<UserIdParam, object> { { UserIdParam.Phone, phone } }) != null)
                PluginContext.ViewSession.ShowView(() => GuestProfileView.Generator(phone, OrderId, ViewManager, OnError, OperationService));
        });
    }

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
            set => SetInput(ref _cardNumber, value, nameof(CardNumber));
        }

        public void Issue() => RunLoadingOperation(() =>
        {
            if (CreateGuest(new Dictionary<UserIdParam, object> { { UserIdParam.Phone, Phone }, { UserIdParam.Barcode, CardNumber } }) != null)
                ShowGuestInfo();
        });
    }
}
