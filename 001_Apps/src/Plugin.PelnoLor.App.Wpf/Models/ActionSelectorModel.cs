/*
 * Drives the order action-selector window, the hub that opens the registration, new-card, check-in
 * and promocode pop-ups and reacts to scanned barcodes. Each action runs inside
 * RunLoadingOperation and reaches the order by fetching it again through PluginContext.Operations
 * using the stored _orderId. The shared IViewManager, error callback and IOperationService are
 * passed on to every view it opens. OnBarcodeScanned routes a scan through a fixed chain of
 * validators, where the first match wins. ToOrder wipes the order's check-in and promocode state
 * before closing the window.
 */
using Ninject;
using Oem.Core.Interfaces;
using Plugin.PelnoLor.App.Extensions;
using Plugin.PelnoLor.App.Extensions.Order.Mts;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Validators;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Plugin.PelnoLor.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using System.Windows;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    public class ActionSelectorModel : BaseModel
    {
        private Guid _orderId;
        private Action<Exception> _onError;
        private readonly ILoyaltyService _oemLoyaltyService;
        private readonly IOperationService _operationService;

        /// <summary>
        /// Caches the display text only once it is non-blank, so a null or blank result is worked
        /// out again on each read.
        /// </summary>
        private string _orderPromocode = null;
        public CheckinData OrderCheckinData => PluginContext.Operations.GetOrderById(_orderId).GetCheckinData();

        public string OrderPromocode
        {
            // Checked in a fixed order: an MTS Premium client shows the pass text; a cashback gift
            // shows "???" when the gift product is missing or inactive or the promocode status
            // isn't Applied; otherwise it shows the applied or add-gift text; with neither it
            // shows the raw promocode.
            get
            {
                if (!String.IsNullOrWhiteSpace(_orderPromocode)) return _orderPromocode;
                var order = PluginContext.Operations.GetOrderById(_orderId);

                var promocode = order.GetPromocodeData();
                var premiumClientId = order.GetPremiumClientId();
                if (premiumClientId != null)
                    return _orderPromocode = CultureHelper.GetCultureString("string_mts_pass_applied_successfully");
                premiumClientId = order.GetCashbackGiftId();
                if (premiumClientId != null)
                {
                    var gift = PluginContext.Operations.TryGetProductById(order.GetCashbackGiftId().Value);
                    if (gift == null) return _orderPromocode = "???";
                    if (!gift.IsActive) return _orderPromocode = "???";
                    if (PromocodeHelper.CheckPromocode(promocode) != PromocodeHelper.PromocodeStatus.Applied) return _orderPromocode = "???";
                    return _orderPromocode = order.CashbackGiftAdded() 
                        ? CultureHelper.GetCultureString("string_mts_cashback_applied_successfully") 
                        : CultureHelper.GetCultureString("string_add_mts_cashback_gift_platter_to_your_order");
                }

                return _orderPromocode = promocode;
            }
        }

        public Guid OrderId => _orderId;


        public IViewManager ViewManager { get; private set; }

        /// <summary>
        /// Leaves the services, callbacks and order id unset.
        /// </summary>
        public ActionSelectorModel()
        {
        }

        public ActionSelectorModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService) : base()
        {
            ViewManager = viewManager;
            _operationService = operationService;
            // Only the loyalty service is resolved from the Ninject kernel; the other
            // collaborators come in as arguments.
            _oemLoyaltyService = PluginContext.Kernel.Get<ILoyaltyService>();

            _orderId = orderId;
            _onError = onError;
        }


        public void GoToRegistrationPopUp()
        {
            RunLoadingOperation(() => {
                PluginContext.ViewSession.ShowView(() => GuestRegistrationView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        public void GoToNewCardPopUp()
        {
            RunLoadingOperation(() => {
                PluginContext.ViewSession.ShowView(() => NewCardView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        public void GoToCheckInPopUp()
        {
            RunLoadingOperation(() => {
                PluginContext.ViewSession.ShowView(() => GuestCheckinView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        public void GoToPromocodePopUp()
        {
            RunLoadingOperation(() => {
                PluginContext.ViewSession.ShowView(() => UsePromocodeView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        /// <summary>
        /// An OEM client id from the scan takes priority and ends the method with a three-second
        /// notification or error. The checks that follow are ordered, so a value that passes
        /// several validators is handled only by the first. Every branch except quick check-in
        /// casts ViewModel to ActionSelectorViewModel, which throws if another view model is
        /// attached.
        /// </summary>
        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                var oemClientLogin = _oemLoyaltyService.GetOemClientIdFromScan(value);

                var order = PluginContext.Operations.GetOrderById(_orderId);

                if (oemClientLogin != null)
                {
                    if (_oemLoyaltyService.TryAuthorizate(oemClientLogin.Value, order, _operationService, out var message))
                    {
                        _operationService.AddNotificationMessage("Клиент ОЕМ успешно отсканирован", TimeSpan.FromSeconds(3));
                        return;
                    }

                    _operationService.AddErrorMessage("Не удалось добавить клиента ОЕМ: " + message, TimeSpan.FromSeconds(3));
                    return;
                }

                if (new QuickCheckinValidator().Validate(value).IsValid)
                {
                    QuickCheckinHelper.ScanAndNavigate(value, order, _operationService, ViewManager);
                    // Returns before the refresh at the end, so a quick check-in leaves whatever
                    // view ScanAndNavigate opened.
                    return;
                }
                else if (new BonusLinkValidator().Validate(value).IsValid)
                {
                    var promocodeStatus = BarcodeScannedHelper.OnBonusLinkScanned(value, order, _operationService, ViewManager);

                    if (promocodeStatus == PromocodeHelper.PromocodeStatus.Applied)
                    {
                        PluginContext.ViewSession.ShowView(() => SuccessfulPromocodView.Generator(OrderId, ViewManager, _onError, _operationService, PromocodeAction.MtsPremium));
                    }
                    else
                    {
                        // The status is stored on the order because ErrorPromocodeModel reads it
                        // back in its constructor to choose the message.
                        order.SetPromocodeStatus(promocodeStatus);
                        PluginContext.ViewSession.ShowView(() => ErrorPromocodeView.Generator(OrderId, ViewManager, _onError, _operationService, value));
                    }

                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Promocode);
                }
                else if (new CashbackBarcodeValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnCashbackBarcodeScanned(value, order, _operationService, ViewManager);
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Promocode);
                }
                else if (new PhoneValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnPhoneCheckInScanned(value, order, _operationService, ViewManager);
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Checkin);
                }
                else if (new CardNumberValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnCardCheckInScanned(value, order, _operationService, ViewManager);
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Checkin);
                }
                else if (new ActionSelectPromocodeValidator().Validate(value).IsValid)
                {
                    // A null result skips applying the code. A non-null result applies it. A
                    // non-empty result also shows the success view.
                    var errorMessage = PromocodeHelper.TryGetServiceMessage(value, order.GetCheckinData()?.UserPhone);
                    if (errorMessage != null)
                    {
                        BarcodeScannedHelper.OnPromocodeScanned(value, order, _operationService, ViewManager);
                        if (errorMessage != string.Empty)
                        { 
                            PluginContext.ViewSession.ShowView(() => SuccessfulPromocodView.Generator(OrderId, ViewManager, _onError, _operationService, PromocodeAction.Default));
                        }
                    }

                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Promocode);
                }
                else
                {
                    PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, ViewManager, _onError, _operationService));
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Promocode);
                }

                // Reopens the selector if it is still the current view, so it shows the state
                // after the scan.
                if ((PluginContext.ViewSession.CurrentView as ActionSelectorView) != null)
                {
                    PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, ViewManager, _onError, _operationService));
                }
            });
        }

        public void ToOrder()
        {
            RunLoadingOperation(() => 
            {
                ClearOrderData();

                // Dispatcher.Invoke runs the close on the window's own thread.
                ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
            });
        }

        private void ClearOrderData()
        {
            // The OrderCheckinData property fetches the order again on each read, here twice.
            if (OrderCheckinData != null)
                PluginContext.UserClient.CheckinStop(OrderCheckinData?.UserPhone);

            // The clear calls are chained, so promocode data is cleared before check-in data on
            // the same order.
            PluginContext
                    .Operations
                    .GetOrderById(_orderId)
                    .ClearPromocodeData(_operationService)
                    .ClearCheckinData(_operationService);

            PluginContext.PriroTiaService.RemoveYToken(_orderId, true, _operationService);
        }

        public void Close()
        {
            ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
        }

        /// <summary>
        /// Drops references to the view manager and error callback only on explicit disposal, then
        /// lets the base class finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) 
            {
                ViewManager = null;

                _onError = null;
            }
            base.Dispose(disposing);
        }
    }
}
