/*
 * Backs the promocode error pop-up. The constructor reads the promocode status that was stored on
 * the order and turns it into a fixed Russian message. GoToBackPopUp returns to the window named
 * by the WindowsParrent value.
 */
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using System;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    public class ErrorPromocodeModel : BaseModel
    {
        private readonly IOperationService _operationService;
        private readonly Guid _orderId;
        private readonly IViewManager _viewManager;
        private readonly Action<Exception> _onError;
        private readonly WindowsParrent _windowsParrent;

        private string _errorMessage;

        /// <summary>
        /// The setter raises change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public ErrorPromocodeModel()
        {
        }

        public ErrorPromocodeModel(Guid orderGuid, IViewManager viewManager, Action<Exception> onError, IOperationService operationService, string promocode, WindowsParrent windowsParrent)
        {
            _operationService = operationService;
            _orderId = orderGuid;
            _viewManager = viewManager;
            _onError = onError;
            _windowsParrent = windowsParrent;

            var order = PluginContext.Operations.GetOrderById(orderGuid);
            var promocodeStatus = order.GetPromocodeStatus();

            // Statuses not listed, such as Applied, leave ErrorMessage null. The TimeOut,
            // MtsPassNotAvailable and MtsPassInactive texts omit the code, and the two MTS
            // cashback statuses reuse the plain not-found and not-available texts.
            switch (promocodeStatus)
            {
                case PromocodeHelper.PromocodeStatus.NotFound:
                    ErrorMessage = "Промокод " + promocode + " не найден. Проверьте корректность данных.";
                    break;
                case PromocodeHelper.PromocodeStatus.NotAvailable:
                    ErrorMessage = "Промокод " + promocode + " не доступен к применению. Проверьте настройки акции.";
                    break;
                case PromocodeHelper.PromocodeStatus.TimeOut:
                    ErrorMessage = "Не удалось найти промокод, проверьте подключение к интернету";
                    break;
                case PromocodeHelper.PromocodeStatus.MtsCashBackNotFound:
                    ErrorMessage = "Промокод " + promocode + " не найден. Проверьте корректность данных.";
                    break;
                case PromocodeHelper.PromocodeStatus.MtsCashBackNotAvailable:
                    ErrorMessage = "Промокод " + promocode + " не доступен к применению. Проверьте настройки акции.";
                    break;
                case PromocodeHelper.PromocodeStatus.MtsPassNotAvailable:
                    ErrorMessage = "Проверьте настройки МТС Premium Pass";
                    break;
                case PromocodeHelper.PromocodeStatus.MtsPassInactive:
                    ErrorMessage = "Подписка МТС Premium не активна";
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Any WindowsParrent value other than OrderGuestInfo, the default and Default opens no
        /// view. Exceptions are only logged with Serilog, not passed to _onError.
        /// </summary>
        public void GoToBackPopUp()
        {
            try
            {
                if (_windowsParrent == WindowsParrent.OrderGuestInfo)
                {
                    PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(_orderId, _viewManager, _onError, _operationService));
                }
                else if (_windowsParrent == default(WindowsParrent) || _windowsParrent == WindowsParrent.Default)
                {
                    PluginContext.ViewSession.ShowView(() => UsePromocodeView.Generator(_orderId, _viewManager, _onError, _operationService));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
    }
}
