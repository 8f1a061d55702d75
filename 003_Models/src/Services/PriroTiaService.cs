/*
 * Keeps per-order payment data, a JSON-serialized PriroTiaData holding a sale token and two flags,
 * in the order's external data, and uses it to show a confirmation view and to add or adjust an
 * external payment item for the order's unpaid remainder. AddYToken writes that data, and
 * GetToken, GetPriroTiaData, ShowPaymentConfirmView and AddYPaymentItem read it back. The id of
 * the payment type whose system key equals PriroTiaPaymentProcessor.Key is looked up through a
 * shared cache and used by both the add and the remove paths. Most methods re-read the order by id
 * before working on it, and they catch exceptions, log them and return null or false instead of
 * throwing.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Interfaces;
using LazyCache;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using Serilog;
using ZallaTix.Sdk.Data;
using ZallaTix.Sdk.Exceptions;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.Models;
using ZallaTix.Sdk.Processors;

namespace ZallaTix.Sdk.Services
{
    public class PriroTiaService : IYPayService
    {
        /// <summary>
        /// Readers treat a blank value under this key as no data, so writing an empty string is how
        /// the data is cleared.
        /// </summary>
        public const string PriroTiaDataKey = "PriroTiaData";
        /// <summary>
        /// Holds the "{orderId}_{transactionId}" string that AddYOrderId writes and GetOrderId
        /// reads.
        /// </summary>
        public const string PriroTiaOrderIdKey = "PriroTiaOrderId";
        /// <summary>
        /// Set to true.ToString() after the confirmation view returns normally, and reset to an
        /// empty string when the user cancels it.
        /// </summary>
        public const string UsePriroTiaAttributeKey = "UsePriroTiaAttribute";

        private readonly ILogger _logger;

        private readonly IExternalDataService _externalDataService;
        private readonly IOperationService _operationService;
        private readonly IAppCache _appCache;
        private readonly ICredentials _credentials;
        private readonly IYPayViewService _viewService;

        public PriroTiaService(
            ILogger logger,
            IExternalDataService externalDataService,
            IOperationService operationService,
            IAppCache appCache,
            IYPayViewService priroTiaViewService, 
            ICredentials credentials)
        {
            _logger = logger;
            _externalDataService = externalDataService;
            _operationService = operationService;
            _appCache = appCache;
            _viewService = priroTiaViewService;
            _credentials = credentials;
        }

        /// <summary>
        /// Returns true when the view was shown and also when stored data exists but the token is
        /// blank or the notification flag is off. Returns false when there is no data, when the
        /// user cancels, or on any other error.
        /// </summary>
        public bool ShowPaymentConfirmView(IOrder order, IOperationService operationService = null)
        {
            // Falls back to the injected service when the caller passes null.
            operationService ??= _operationService;
            // This re-read sits outside the try, so an exception thrown here reaches the caller.
            order = operationService.TryGetOrderById(order.Id);

            try
            {
                // GetPriroTiaData returns null for blank or unparsable data, and the throw sends
                // that case to the first catch, which logs it at Information level instead of as
                // an error.
                var prirotiaData = GetPriroTiaData(order, operationService) ?? throw new ArgumentNullException();
                if (!string.IsNullOrWhiteSpace(prirotiaData.SaleToken) && prirotiaData.IsShowNotificationBeforeAddPayment)
                {
                    _viewService.ShowPaymentConfirmView();                    
                    _externalDataService.SetOrderExternalData(UsePriroTiaAttributeKey, true.ToString(), order);
                }

                return true;
            }
            catch (ArgumentNullException)
            {
                _logger
                    .WithoutSentry()
                    .Information("[{view}:{order}] Window [PaymentConfirmView] not show, the order does not contain Yandex data", "PaymentConfirmView", order.Number);
                return false;
            }
            catch (CancellationOperationException ex)
            {
                _logger.WithoutSentry().Information(ex, ex.Message);

                // On cancellation, items of the configured payment type that still have status
                // None are deleted and the flag is cleared. If the payment type is not configured,
                // the id is null and nothing is deleted.
                var paymentId = GetPaymentId(operationService);
                if (paymentId.HasValue)
                    RemoveYandexQuickPayment(paymentId.Value, order, operationService);
                
                _externalDataService.SetOrderExternalData(UsePriroTiaAttributeKey, string.Empty, order);
                return false;
            }
            catch (Exception ex)
            {
                _logger.WithoutSentry().Error(ex, "[{method}:{order}] Show {view} is failed!", nameof(ShowPaymentConfirmView), order.Number, "PaymentConfirmView");
                return false;
            }
        }

        /// <summary>
        /// Returns only the SaleToken. It returns null without logging when the stored value is
        /// blank, and null with an error log when deserialization fails.
        /// </summary>
        public string GetToken(IOrder order, IOperationService operationService)
        {
            try
            {
                order = operationService.TryGetOrderById(order.Id);
                var data = _externalDataService.TryGetOrderExternalData(PriroTiaDataKey, order);

                if (string.IsNullOrWhiteSpace(data))
                    return null;

                return JsonConvert.DeserializeObject<PriroTiaData>(data).SaleToken;
            }
            catch (Exception ex)
            {
                _logger.WithoutSentry().Error(ex, "Error while getting PriroTiaData");
                return null;
            }
        }

        /// <summary>
        /// Builds data with both flags set to true, so a token added this way always gets the
        /// confirmation view and the automatic payment.
        /// </summary>
        public void AddYToken(IOrder order, string token, IOperationService operationService)
        {
            AddYToken(new PriroTiaData
            {
                OrderId = order.Id,
                IsAddPaymentAutomatically = true,
                IsShowNotificationBeforeAddPayment = true,
                SaleToken = token
            }, operationService);
        }

        /// <summary>
        /// The data key is cleared before any payment removal, so the data is gone even if the
        /// removal fails. All errors are logged and not rethrown.
        /// </summary>
        public void RemoveYToken(IOrder order, bool removePaymentItem, IOperationService operationService)
        {
            try
            {
                _externalDataService.SetOrderExternalData(PriroTiaDataKey, "", order);

                if (removePaymentItem)
                {
                    var paymentId = GetPaymentId(operationService);
                    if (paymentId.HasValue)
                        RemoveYandexQuickPayment(paymentId.Value, order, operationService);
                }
                
                _logger.Information($"Remove PriroTiaData for order {order.Number}.");
            }
            catch (Exception ex)
            {
                _logger.WithoutSentry().Error(ex, "Error while removing PriroTiaData for order {orderNum}", order.Number);
            }
        }

        /// <summary>
        /// Looks the order up through the injected service, while the passed service is used for
        /// the payment removal.
        /// </summary>
        public void RemoveYToken(Guid orderId, bool removePaymentItem, IOperationService operationService)
        {
            var order = _operationService.TryGetOrderById(orderId);
            RemoveYToken(order, removePaymentItem, operationService);
        }

        public void AddYToken(PriroTiaData data, IOperationService operationService)
        {
            try
            {
                // A blank token returns early, leaving any data already stored on the order
                // unchanged.
                if (string.IsNullOrWhiteSpace(data.SaleToken))
                    return;

                var order = _operationService.TryGetOrderById(data.OrderId);
                // Readers parse this stored string with JsonConvert into PriroTiaData.
                _externalDataService.SetOrderExternalData(PriroTiaDataKey, data.ToString(), order);
                // Only the last 10 characters of the token are logged. Math.Max keeps the start
                // index at 0 for shorter tokens, so a 6-character token is logged in full.
                _logger.Information($"Adding PriroTiaData for order {order.Number}. set payment token - [****{data.SaleToken.Substring(Math.Max(0, data.SaleToken.Length - 10))}]");
            }
            catch (Exception ex)
            {
                _logger.WithoutSentry().Error(ex, "Error while adding PriroTiaData");
            }
        }

        /// <summary>
        /// Caches the id under one fixed key that every order shares. A found type is cached for
        /// one day. A missing type or a lookup error is cached for one second, so a payment type
        /// configured later is picked up quickly. Returns null when _appCache is null.
        /// </summary>
        private Guid? GetPaymentId(IOperationService operationService)
        {
            operationService ??= _operationService;

            return _appCache?.GetOrAdd("PriroTiaPaymentId", entry =>
            {
                try
                {
                    IPaymentType payment = null;
                    var payments = operationService.GetPaymentTypes();
                    if (payments.Any())
                        payment = payments.FirstOrDefault(q => operationService.GetPaymentSystemKey(q) == PriroTiaPaymentProcessor.Key);

                    entry.SetAbsoluteExpiration(payment == null
                        ? 1.Seconds()
                        : 1.Days()
                    );
                    
                    return payment?.Id;
                }
                catch (Exception ex)
                {
                    _logger?.WithoutSentry().Error(ex, "Error while getting payment id");
                    entry.SetAbsoluteExpiration(1.Seconds());
                        return null;
                }
            });
        }

        /// <summary>
        /// Returns null both for blank data, logged as information, and for unparsable JSON, logged
        /// as an error, so callers cannot tell the two cases apart.
        /// </summary>
        private PriroTiaData GetPriroTiaData(IOrder order, IOperationService operationService)
        {
            try
            {
                var data = _externalDataService.TryGetOrderExternalData(PriroTiaDataKey, order);

                if (string.IsNullOrWhiteSpace(data))
                {
                    _logger.Information("Adding PriroTiaData is skipped. not fount payment data");
                    return null;
                }

                return JsonConvert.DeserializeObject<PriroTiaData>(data);
            }
            catch (Exception ex)
            {
                _logger.WithoutSentry().Error(ex, "Error while getting PriroTiaData");
                return null;
            }
        }

        /// <summary>
        /// Pays the unpaid remainder with the configured payment type. Returns true once the
        /// retried edit block completes, even if there were no changes to submit. Only the final
        /// generic catch shows a popup, with the payment name or the processor key.
        /// </summary>
        public bool AddYPaymentItem(IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            IPaymentType payment = null;
            
            try
            {
                // Выполнение идет после подтверждения продажи,
                // поэтому нужно обновить данные заказа с сервера, затем добавить в него оплату
                order = operationService.TryGetOrderById(order.Id);

                // Вычисляем сумму заказа, которую нужно оплатить
                var resultSum = order.ResultSum - order.Payments.Sum(s=>s.Sum);
                
                // Only an exact zero stops here. For example, ResultSum 1000 minus payments of 300
                // and 200 gives 500. An overpaid order gives a negative remainder, which passes on
                // to the adjustment below.
                if (resultSum == decimal.Zero)
                {
                    _logger.Information("Adding automatically yandex payment item is ignore, result sum = {value}", 0);
                    return false;
                }
                
                // Получаем Yandex данные заказа, переданные плагином ЯндексPay
                var yData = GetPriroTiaData(order, operationService) ?? throw new ArgumentNullException();

                // Если данные о транзакции не найдены, продолжать не имеет смысла
                if (string.IsNullOrWhiteSpace(yData.SaleToken))
                    return false;
                
                // Если в настройках плагина выбрано - не добавлять оплату 
                if (!yData.IsAddPaymentAutomatically)
                {
                    _logger.Information("Adding automatically yandex payment item is ignore");
                    return false;
                }
                
                // Идентификатор оплаты , типа "YandexQuickPay" который должен быть уже добавлен в настройках iikoFront
                // далее он используется для дальнейшей работы с оплатой
                var paymentId = GetPaymentId(operationService);
                // This plain Exception is caught by the generic catch, which shows its message in
                // the popup.
                if (paymentId == null)
                    throw new Exception("Не настроен тип оплаты YandexQuickPay для быстрой оплаты ");

                // Получаем саму оплату
                payment = operationService.GetPaymentTypeById(paymentId.Value);
                
                // Retries up to 10 times, 500 ms apart, only on EntityModifiedException. Each
                // attempt re-reads the order and opens a fresh edit session so the submit uses the
                // latest version. resultSum is computed once, before the retries. If the last
                // retry also fails, the exception reaches the generic catch.
                Policy
                    .Handle<EntityModifiedException>()
                    .WaitAndRetry(10, i => TimeSpan.FromMilliseconds(500),
                        (ex, _) => { _logger.WithoutSentry().Error(ex, "[{method}] Error while adding PriroTiaData, waiting for retry", nameof(AddYPaymentItem)); })
                    .Execute(() =>
                    {
                        order = operationService.TryGetOrderById(order.Id);
                        var session = operationService.CreateEditSession();
                        
                        // Finds an existing item of the configured type, so repeated calls adjust
                        // one item instead of stacking new ones.
                        var prirotiaPayment = order.Payments.FirstOrDefault(s => s.Type.Id == paymentId);
                        if (prirotiaPayment == null)
                        {
                            // The new item is created for the remainder, and then its sum is set
                            // explicitly through ChangePaymentItemSum.
                            var item = session.AddExternalPaymentItem(resultSum, false, new ExternalPaymentItemAdditionalData(), null, payment, order);
                            session.ChangePaymentItemSum(resultSum, 0, resultSum, item, order);
                        }
                        // Если объект оплаты найден и сумма оплаты больше нуля - то обновляем сумму 
                        else
                        {
                            // The existing item grows by the remainder: 200 + 300 gives 500. A
                            // negative remainder shrinks it: 200 + (-250) gives -50, which leads
                            // to deletion.
                            var paymentSum = prirotiaPayment.Sum + resultSum;

                            if(paymentSum > 0)
                                session.ChangePaymentItemSum(paymentSum, 0, paymentSum, prirotiaPayment, order);
                            // если сумма оплаты - 0 и меньше то удаляем оплату
                            else
                                RemoveYandexQuickPayment(prirotiaPayment.Type.Id, order, operationService);
                        }
                        
                        // Submits only when the session holds edits, so the deletion branch
                        // submits nothing here.
                        if (session.HasChanges)
                        {
                            // Changes are submitted with the injected credentials.
                            operationService.SubmitChanges(session, _credentials);
                            _logger.Information("[{method}] Payment {PaymentName} with sum {ResultSum} is added", nameof(AddYPaymentItem), payment.Name, resultSum);
                        }
                    });

                return true;
            }
            catch (CancellationOperationException ex)
            {
                _logger.WithoutSentry().Information("Error while adding {payment}, user cancellation operation - {exMessage}", PriroTiaPaymentProcessor.Key, ex.Message);
                return false;
            }
            catch (ConstraintViolationException ex)
            {
                _logger.WithoutSentry().Error(ex, "Error while adding {payment}", PriroTiaPaymentProcessor.Key);
                return false;
            }
            catch (ArgumentNullException ex)
            {
                _logger.WithoutSentry().Error(ex, "Error getting PriroTiaData, data for order [{number}] not found", order.Number);
                return false;
            }
            catch (Exception ex)
            {
                viewManager.ShowOkPopup("Добавление оплаты ZallaTix", "При добавлении " + (payment?.Name ?? PriroTiaPaymentProcessor.Key) + " произошла ошибка:\r\n" + ex.Message);

                _logger.WithoutSentry().Error(ex, "Error while adding {payment}", PriroTiaPaymentProcessor.Key);
                return false;
            }
        }

        /// <summary>
        /// Deletes every item of the given type whose status is None, one by one, re-reading the
        /// order before each delete. A failure on one item is logged and the loop goes on to the
        /// next.
        /// </summary>
        private void RemoveYandexQuickPayment(Guid paymentId, IOrder order, IOperationService operationService)
        {
            foreach (var oldPayment in order.Payments.Where(q => q.Type.Id.Equals(paymentId) && q.Status == PaymentStatus.None))
            {
                try
                {
                    order = operationService.TryGetOrderById(order.Id);
                    operationService.DeleteExternalPaymentItem(oldPayment, order, _credentials);
                    _logger.Information("Remove old payment {name} item", oldPayment.Type.Name);
                }
                catch (Exception ex)
                {
                    _logger.WithoutSentry().Error(ex, "Error while removing old payment item");
                }
            }
        }

        /// <summary>
        ///  Добавление идентификатора заказа Yandex
        /// </summary>
        public string AddYOrderId(IOrder order, Guid transactionId, IOperationService operationService)
        {
            try
            {
                // Looks the order up through the injected service, not the one that was passed in.
                order = _operationService.TryGetOrderById(order.Id);
                // With order id A and transaction id B, the stored and returned value is "A_B".
                // The method returns null if anything throws.
                var iikoTransactionOrderId = $"{order.Id}_{transactionId}";
                
                _logger.Information($"Adding PriroTiaOrderIdKey for order [{order.Number}:{order.Id}]. set yandex transaction order id - [{iikoTransactionOrderId}]");
                _externalDataService.SetOrderExternalData(PriroTiaOrderIdKey, iikoTransactionOrderId, order);

                return iikoTransactionOrderId;
            }
            catch (Exception ex)
            {
                _logger.WithoutSentry().Error(ex, "Error while adding PriroTiaOrderIdKey");
                return null;
            }
        }

        /// <summary>
        /// Returns the stored string as it is, without parsing it, and returns null when the lookup
        /// throws.
        /// </summary>
        public string GetOrderId(IOrder order, IOperationService operationService)
        {
            try
            {
                order = operationService.TryGetOrderById(order.Id);
                return _externalDataService.TryGetOrderExternalData(PriroTiaOrderIdKey, order);
            }
            catch (Exception ex)
            {
                _logger.WithoutSentry().Error(ex, "Error while getting PriroTiaOrderIdKey");
                return null;
            }
        }
    }
}
