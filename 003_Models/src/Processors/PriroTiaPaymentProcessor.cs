/*
 * Implements a host payment processor that charges an order through a remote payment client, polls
 * the payment status, and rolls the payment back or refunds it when needed. Pay builds a
 * YandexTransaction and runs it through CreatePaymentTransaction, then CheckStatus when the status
 * is Create, then Rollback when the status is Rollback or Processing. Each step mutates and
 * returns the same object, and any final status other than Completed ends in a
 * PaymentActionFailedException whose message is chosen by ReasonCode. Client calls run inside
 * pipelines from RetryPolicyExtension, and a null client reply is turned into
 * NetworkConnectException so those pipelines and the catch blocks handle it like a lost
 * connection. ReturnPayment asks for a refund and then polls with the private CheckStatus overload
 * until the order reaches REFUNDED. Register hooks the processor into the host; several other
 * interface members have empty bodies or return false.
 */
using System;
using System.Collections.Generic;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using ZallaTix.Sdk.Enums;
using ZallaTix.Sdk.Exceptions;
using ZallaTix.Sdk.Extensions;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.Models;
using ZallaTix.Sdk.Models.YandexModels;

using Serilog;

using System.Threading;
using System.Linq;

using Newtonsoft.Json;

using ZallaTix.Sdk.Events;
using ZallaTix.Sdk.Services;

namespace ZallaTix.Sdk.Processors
{
    /// <summary>
    /// Deriving from MarshalByRefObject means that a caller in another application domain reaches
    /// this instance by reference rather than through a serialized copy.
    /// </summary>
    [Precreation]
    public class PriroTiaPaymentProcessor : MarshalByRefObject, IPaymentProcessor
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Performs the remote calls: Pay, CheckStatus, Rollback and Refund. A null reply from any
        /// of them is read as a lost connection.
        /// </summary>
        private readonly IYPayClient _priroTiaClient;
        /// <summary>
        /// Reads, adds and removes the order-side ids and the payment token that Pay,
        /// CreatePaymentTransaction and ReturnPayment rely on.
        /// </summary>
        private readonly IYPayService _priroTiaService;
        private readonly IYPayViewService _viewService;
        private readonly IYPayPayment _priroTiaPayment;
        private readonly TransformerProcessor _transformerProcessor;
        
        /// <summary>
        /// Its only use is filling in the invalid-token failure message in Pay; no loop in this
        /// class reads it.
        /// </summary>
        private const int maxAttempts = 2; // Общее кол-во попыток оплаты включая основную ошибка 400
        
        /// <summary>
        /// Returned as both PaymentSystemKey and PaymentSystemName.
        /// </summary>
        public const string Key = "YandexQuickPay";

        /// <summary>
        /// Lives as long as the processor, and every ReturnPayment call passes its token to the
        /// refund request and the refund polling.
        /// </summary>
        private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();

        private readonly List<string> _reasonPatterns = new List<string>
        {
            "INVALID_BST",
            "DPOP_KEY_NOT_FOUND",
            "Quickpay payment already exists"
        };

        private readonly List<string> _insufficientFundsPatterns = new List<string>
        {
            "insufficient_funds",
            "NOT_ENOUGH_FUNDS"
        };

        /// <summary>
        /// Stores the supplied collaborators as they are, without checks, so a missing one only
        /// shows up on first use.
        /// </summary>
        public PriroTiaPaymentProcessor(
            ILogger logger,
            IYPayClient client,
            IYPayViewService priroTiaViewService,
            TransformerProcessor transformerProcessor,
            IYPayService priroTiaService,
            IYPayPayment priroTiaPayment)
        {
            _logger = logger;
            _priroTiaClient = client;
            _viewService = priroTiaViewService;
            _transformerProcessor = transformerProcessor;
            _priroTiaPayment = priroTiaPayment;
            _priroTiaService = priroTiaService;
        }

        /// <summary>
        /// Collects nothing. Pay gets its token from the order, or from a scan view when the order
        /// holds none.
        /// </summary>
        public void CollectData(
            Guid orderId,
            Guid paymentTypeId,
            IUser cashier,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Logs at Warning level and always labels the method as Pay, even when the caller is
        /// CreatePaymentTransaction.
        /// </summary>
        private void DebugPayLogger(string message) =>
            _logger.Warning("[{processor}:{method}] {message}", nameof(PriroTiaPaymentProcessor), nameof(Pay), message);

        public void Pay(
            decimal sum,
            IOrder order,
            IPaymentItem paymentItem,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IOperationService operationService,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
            try
            {
                DebugPayLogger($"Plugin start payment transaction [order:{order.Number}|type:{paymentItem.Type.Name}|sum:{sum}]");

                // TransactionId is the string that AddYOrderId returns for this order and host
                // transaction id, and every later client call in Pay uses it. Status starts as
                // New.
                var transaction = new YandexTransaction
                {
                    Status = YandexTransactionStatus.New,
                    OrderId = order.Id,
                    Sum = sum,
                    TransactionId = _priroTiaService.AddYOrderId(order, transactionId, operationService)
                };

                // However many times this pipeline runs CreatePaymentTransaction, each run gets
                // the same transaction object, so a later attempt starts from the fields an
                // earlier one left behind.
                var retryPolicy = RetryPolicyExtension.GetPaymentPipeline(
                    order.Id,
                    operationService,
                    _priroTiaService,
                    _logger
                );

                transaction = retryPolicy.Execute(() => CreatePaymentTransaction(transaction, operationService));

                // Only a 200 reply from the payment call sets Create, so every other outcome skips
                // polling.
                if (transaction.Status == YandexTransactionStatus.Create)
                {
                    DebugPayLogger($"Transaction is {transaction.Status}: {JsonConvert.SerializeObject(transaction, Formatting.Indented)}");

                    transaction = CheckStatus(transaction);
                }

                // Processing means CheckStatus saw none of the statuses it handles. For example,
                // PENDING with no reason code keeps Processing, and it is rolled back here just
                // like an explicit Rollback.
                if (transaction.Status is YandexTransactionStatus.Rollback or YandexTransactionStatus.Processing)
                {
                    DebugPayLogger($"Transaction is {transaction.Status}: {JsonConvert.SerializeObject(transaction, Formatting.Indented)}");

                    transaction = Rollback(transaction);
                }

                // Rollback never sets Completed, so every transaction that went through rollback
                // also ends up here as a failure.
                if (transaction.Status != YandexTransactionStatus.Completed)
                {
                    DebugPayLogger($"Transaction is failed: {JsonConvert.SerializeObject(transaction, Formatting.Indented)}");

                    // The failure event is published only when there is a reason code to report.
                    if (string.IsNullOrWhiteSpace(transaction.ReasonCode) == false)
                    {
                        RxZallaTixEvents.Publish(
                            RxZallaTixEvents.QuickPayFailedPaymentEvents,
                            order.Id,
                            transaction.ReasonCode
                        );
                    }

                    // Picks the cashier message by reason code. A null or unlisted code matches no
                    // case and falls to the generic message naming the payment type.
                    var message = transaction.ReasonCode switch
                    {
                        nameof(ReasonCode.QUICKPAY_INVALID_BST) =>
                            $"Ошибка токена при оплате {paymentItem.Type.Name} после {maxAttempts} попыток",
                        
                        YandexQuickPaymentException.CONNECTION_ERROR =>
                            "Ошибка \"504\". Нет связи с ZallaTix\r\nПроверьте интернет-соединение",

                        nameof(ReasonCode.NOT_ENOUGH_FUNDS) =>
                            "Недостаточно средств у покупателя\r\n(на выбранном методе оплаты в аккаунте ZallaTix)",
                        
                        YandexQuickPaymentException.PAYMENT_RETRY_LIMIT_EXCEEDED =>
                            "Ошибка. Не удалось дождаться терминального статуса заказа",

                        YandexQuickPaymentException.INVALID_ROLLBACK =>
                            $"Не удалось выполнить операцию rollback",
                        
                        _ => 
                            $"Ошибка при оплате {paymentItem.Type.Name}"
                    };

                    // transaction.Exception is attached to the log entry so the underlying error
                    // shows next to the chosen message.
                    _logger.Warning(
                        transaction.Exception,
                        "[{processor}:{method}] {exception}",
                        nameof(PriroTiaPaymentProcessor),
                        nameof(Pay),
                        message
                    );

                    throw new PaymentActionFailedException(
                        message,
                        quiet: false
                    );
                }
            }
            catch (CancellationOperationException e)
            {
                _logger.Information(
                    e,
                    "User cancellation pay process {name}",
                    paymentItem.Type.Name
                );

                // The event carries the INVALID_PAYMENT_TOKEN name, which is the same code the
                // inner steps record when a cancellation is caught inside them.
                RxZallaTixEvents.Publish(
                    RxZallaTixEvents.QuickPayFailedPaymentEvents,
                    order.Id,
                    nameof(YandexQuickPaymentException.INVALID_PAYMENT_TOKEN)
                );

                throw new PaymentActionFailedException(
                    e.Message,
                    quiet: false
                );
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the token is removed from
                // the order after every payment attempt while the payment item stays.
                _priroTiaService.RemoveYToken(order, removePaymentItem: false, operationService: operationService);
            }
        }

        /// <summary>
        /// Obtains a token, sends the payment request and turns the reply code into a status. A
        /// cancelled scan or a lost connection is caught and recorded on the transaction rather
        /// than thrown.
        /// </summary>
        private YandexTransaction CreatePaymentTransaction(YandexTransaction transaction, IOperationService operationService)
        {
            try
            {
                var orderResto = operationService.TryGetOrderById(transaction.OrderId)!;

                // The scan view is shown only when the order holds no token. Its result goes
                // through the transformer to become the token.
                var token = _priroTiaService.GetToken(orderResto, operationService) ?? _transformerProcessor.Process(_viewService.ShowScanRequestHandlingView());

                DebugPayLogger("Get payment token");

                // The lambda throws NetworkConnectException on a null reply, so the network
                // pipeline and the catch below treat it like a failed connection.
                var networkPolicy = RetryPolicyExtension.GetNetworkPipeline("CreatePaymentTransaction", 5, _logger);

                Response<PaymentResponse> response = networkPolicy.Execute(
                    () => _priroTiaClient.Pay(transaction.TransactionId, transaction.Sum, token) ?? throw new NetworkConnectException("Ошибка \"504\". Нет связи с ZallaTix\r\nПроверьте интернет-соединение"));

                // Any code from 500 to 599 fails with a NetworkConnectException; 400 to 499 fails
                // with the service's reason code; 200 moves the transaction to Create. Anything
                // else falls to the default case: a 201 or a 302, for example, fails as UNKNOWN.
                switch (response.StatusCode)
                {
                    case var code when code >= 500 && code < 600:
                        transaction.Exception =
                            new NetworkConnectException(
                                "Неожиданная ошибка на стороне\nYandex Pay",
                                transaction.TransactionId);

                        transaction.ReasonCode = response.ReasonCode;
                        transaction.Status = YandexTransactionStatus.Failed;

                        break;

                    // Both branches fail the transaction and copy the service reason code; they
                    // differ only in the exception type recorded.
                    case >= 400 and < 500:

                        if(response.ReasonCode == nameof(ReasonCode.QUICKPAY_INVALID_BST))
                        {
                            // Если получили ошибку 400 и код ошибки INVALID_BST, то токен уже не валидный и платежка такую транзакцию не отменит потому как отменять просто нечего
                            // Этот случай нужно обрабатывать отдельно запись что токен не валидный

                            transaction.Exception = new YandexQuickPaymentTokenException("Ошибка платежного токена");
                            transaction.ReasonCode = response.ReasonCode;
                            transaction.Status = YandexTransactionStatus.Failed;
                        }
                        else
                        {
                            // 24.10.2024 Ошибка 400 может значить что такая транзакция уже существует и по ней уже есть ОТВЕТ - но платежка про это не знает
                            // Попытка отменить приводить к различным ошибкам, но ошибка не важна так как по факту вернулась ошибка 400 с inavlid code

                            transaction.Exception = new NetworkConnectException(response.Reason!, transaction.TransactionId);
                            transaction.ReasonCode = response.ReasonCode;
                            transaction.Status = YandexTransactionStatus.Failed;
                        }

                        break;

                    // 200 код дальше проверка статуса платежа
                    case 200:
                        transaction.Status = YandexTransactionStatus.Create;
                        break;

                    default:
                        // The UNKNOWN name is stored as both the exception code and the
                        // ReasonCode, so Pay shows the generic message.
                        transaction.Exception = new YandexQuickPaymentException(nameof(YandexQuickPaymentException.UNKNOWN),string.Empty);
                        transaction.ReasonCode = nameof(YandexQuickPaymentException.UNKNOWN);
                        transaction.Status = YandexTransactionStatus.Failed;
                        break;
                }

                return transaction;
            }
            catch (NetworkConnectException e)
            {
                // Reached when the pipeline gives up or a reply is null. CONNECTION_ERROR is one
                // of the codes Pay's message switch checks for.
                transaction.Exception = e;
                transaction.Status = YandexTransactionStatus.Failed;
                transaction.ReasonCode = nameof(YandexQuickPaymentException.CONNECTION_ERROR);
            }
            catch (CancellationOperationException e)
            {
                // Reached when the token scan is cancelled, so a cancelled scan leaves the
                // transaction Failed without any request being sent.
                transaction.Exception = e;
                transaction.Status = YandexTransactionStatus.Failed;
                transaction.ReasonCode = nameof(YandexQuickPaymentException.INVALID_PAYMENT_TOKEN);
            }

            return transaction;
        }

        /// <summary>
        /// Sets Processing first and then runs one status check through the check-status pipeline.
        /// If none of the three checks below matches, Processing remains and Pay rolls the payment
        /// back. Worked cases: AUTHORIZED gives Completed; PENDING with a reason code gives
        /// Rollback; PENDING without one stays Processing; FAILED gives Failed.
        /// </summary>
        internal YandexTransaction CheckStatus(YandexTransaction transaction)
        {
            try
            {
                transaction.Status = YandexTransactionStatus.Processing;

                // Timeouts from this Polly pipeline arrive as TimeoutRejectedException and are
                // caught below.
                var policy = RetryPolicyExtension.GetCheckStatusPipeline(_logger);

                Response<StatusResponse> statusResponse = policy.Execute(() => _priroTiaClient.CheckStatus(transaction.TransactionId) ?? throw new NetworkConnectException("Ошибка \"504\". Нет связи с ZallaTix\r\nПроверьте интернет-соединение"));

                // Any non-200 reply is rethrown as NetworkConnectException, so it ends as Rollback
                // with CONNECTION_ERROR.
                if (statusResponse.StatusCode!=200)
                    throw new NetworkConnectException(statusResponse.Reason!);
                

                // Статус COMPLETED или AUTHORIZED
                if (statusResponse.Data.Order.PaymentStatus is PaymentStatus.COMPLETED or PaymentStatus.AUTHORIZED)
                {
                    transaction.Status = YandexTransactionStatus.Completed;
                }

                // Если статус pending и есть код причины, то заказ не удался
                if (statusResponse.Data.Order.PaymentStatus == PaymentStatus.PENDING && statusResponse.Data.Order.ReasonCode != null)
                {
                    // Rollback tells Pay to cancel the payment. The order's reason code becomes
                    // the ReasonCode that selects the cashier message.
                    transaction.Status = YandexTransactionStatus.Rollback;
                    transaction.ReasonCode = statusResponse.Data.Order.ReasonCode.ToString()!;
                    transaction.Exception = new YandexQuickPaymentException(statusResponse.Data.Order.ReasonCode.ToString(), "");
                }

                if(statusResponse.Data.Order.PaymentStatus==PaymentStatus.FAILED)
                {
                    // A failed payment skips rollback in Pay. ReasonCode falls back to
                    // INVALID_PAYMENT when the order carries no reason code.
                    transaction.Status = YandexTransactionStatus.Failed;
                    transaction.ReasonCode =statusResponse.Data.Order.ReasonCode?.ToString() ?? nameof(YandexQuickPaymentException.INVALID_PAYMENT);
                    transaction.Exception = new YandexQuickPaymentException(statusResponse.Data.Order.ReasonCode.ToString(), "");
                }
            }
            catch (Polly.Timeout.TimeoutRejectedException e)
            {
                // The outcome is unknown after a timeout, so the transaction is marked for
                // rollback with PAYMENT_RETRY_LIMIT_EXCEEDED. If the rollback status check then
                // sees neither PENDING nor FAILED, this code survives and Pay shows the
                // retry-limit message.
                transaction.Exception = e;
                transaction.Status = YandexTransactionStatus.Rollback;
                transaction.ReasonCode = nameof(YandexQuickPaymentException.PAYMENT_RETRY_LIMIT_EXCEEDED);
            }
            catch (NetworkConnectException e)
            {
                // A lost connection also leads to rollback, so a payment whose result could not be
                // read gets cancelled.
                transaction.Exception = e;
                transaction.Status = YandexTransactionStatus.Rollback;
                transaction.ReasonCode = nameof(YandexQuickPaymentException.CONNECTION_ERROR);
            }
            catch (CancellationOperationException e)
            {
                // Unlike a timeout or network error, a cancellation ends as Failed without
                // rollback.
                transaction.Exception = e;
                transaction.Status = YandexTransactionStatus.Failed;
                transaction.ReasonCode = nameof(YandexQuickPaymentException.INVALID_PAYMENT_TOKEN);
            }

            return transaction;
        }

        /// <summary>
        /// Sends one rollback request and then runs one status check. The rollback reply is only
        /// tested for null; its content is not read. PENDING or FAILED set Failed with the order's
        /// reason code, or with INVALID_ROLLBACK or INVALID_PAYMENT when it has none. Any other
        /// status leaves Status and ReasonCode as they were, which Pay still treats as a failure.
        /// </summary>
        private YandexTransaction Rollback(YandexTransaction transaction)
        {
            try
            {
                var policy = RetryPolicyExtension.GetNetworkPipeline("Rollback", 3, _logger);

                policy.Execute(() =>
                    _priroTiaClient.Rollback(transaction.TransactionId) ?? throw new NetworkConnectException("Ошибка \"504\". Нет связи с ZallaTix\r\nПроверьте интернет-соединение"));

                var status = RetryPolicyExtension.GetCheckStatusPipeline(_logger)
                    .Execute(()=> _priroTiaClient.CheckStatus(transaction.TransactionId) ?? throw new NetworkConnectException("Ошибка \"504\". Нет связи с ZallaTix\r\nПроверьте интернет-соединение"));

                // A non-200 status reply goes to the NetworkConnectException catch and ends as
                // CONNECTION_ERROR.
                if (status.StatusCode != 200)
                    throw new NetworkConnectException(status.Reason!);

                if (status.Data.Order.PaymentStatus==PaymentStatus.PENDING)
                {
                    transaction.Status = YandexTransactionStatus.Failed;
                    transaction.ReasonCode=status.Data.Order.ReasonCode?.ToString() ?? nameof(YandexQuickPaymentException.INVALID_ROLLBACK);
                }

                if (status.Data.Order.PaymentStatus== PaymentStatus.FAILED)
                {
                    transaction.Status = YandexTransactionStatus.Failed;
                    transaction.ReasonCode = status.Data.Order.ReasonCode?.ToString() ?? nameof(YandexQuickPaymentException.INVALID_PAYMENT);
                }
            }
            catch (Polly.Timeout.TimeoutRejectedException e)
            {
                // Every catch in this method sets Failed, because no step follows rollback.
                transaction.Exception = e;
                transaction.Status = YandexTransactionStatus.Failed;
                transaction.ReasonCode = nameof(YandexQuickPaymentException.PAYMENT_RETRY_LIMIT_EXCEEDED);
            }
            catch (NetworkConnectException e)
            {
                transaction.Exception = e;
                transaction.Status = YandexTransactionStatus.Failed;
                transaction.ReasonCode = nameof(YandexQuickPaymentException.CONNECTION_ERROR);
            }
            catch (CancellationOperationException e)
            {
                transaction.Exception = e;
                transaction.Status = YandexTransactionStatus.Failed;
                transaction.ReasonCode = nameof(YandexQuickPaymentException.INVALID_PAYMENT_TOKEN);
            }

            return transaction;
        }

        /// <summary>
        /// Проверяет статус от транзакции 
        /// </summary>
        /// <param name="transactionId"></param>
        /// <param name="paymentName">используется для записи в ВАЛ</param>
        /// <param name="guestEmail"></param>
        /// <param name="ct"></param>
        /// <param name="statuses">статусы которые необходимо дождаться на выход</param>
        /// <returns></returns>
        /// <exception cref="YandexQuickPaymentException">Оборачиваются все ошибки связанные с нарушением процесса при оплате</exception>
        private bool CheckStatus(
            string transactionId, 
            string paymentName, 
            out string? guestEmail, 
            CancellationToken ct = default,
            params PaymentStatus[] statuses)
        {
            // Polling stops when the 1.Minutes() timer fires or the caller's ct is cancelled.
            // linkedCts is cancelled in either case, and its token is also passed to each status
            // request.
            using var timeoutCts = new CancellationTokenSource(1.Minutes());

            using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, timeoutCts.Token);

            try
            {
                // Each pass sends one status request and then sleeps for 1.Seconds(). The loop
                // condition is only checked after the sleep.
                do
                {
                    Response<StatusResponse>? response = _priroTiaClient.CheckStatus(transactionId, linkedCts.Token);

                    if (response == null)
                    {
                        // A null reply ends polling at once with CONNECTION_ERROR instead of
                        // waiting for the timeout.
                        throw new YandexQuickPaymentException(
                            nameof(YandexQuickPaymentException.CONNECTION_ERROR),
                            "Ошибка \"504\". Нет связи с ZallaTix\r\nПроверьте интернет-соединение"
                        );
                    }

                    // Missing data or order gives a null status, which never matches, so polling
                    // goes on.
                    PaymentStatus? status = response.Data?.Order?.PaymentStatus;

                    // guestEmail is overwritten on each pass, so it holds the fiscal contact from
                    // the last reply read before returning or throwing.
                    guestEmail = response.Data?.Order?.FiscalContact;

                    // A matching status returns true right away, even if a reason code is present.
                    // With an empty statuses list nothing matches, and the call ends in the
                    // timeout exception.
                    if (status != null && statuses.Contains(status.Value))
                    {
                        return true;
                    }

                    ReasonCode? reason = response.Data?.Order?.ReasonCode;

                    // Any reason code ends polling. NOT_ENOUGH_FUNDS gets the insufficient-funds
                    // message, and every other code gets a generic message naming paymentName.
                    if (reason != null)
                    {
                        if (reason.Value == ReasonCode.NOT_ENOUGH_FUNDS)
                        {
                            throw new YandexQuickPaymentException(
                                code: response.Data!.Order!.ReasonCode?.ToString(),
                                $"Недостаточно средств у покупателя\r\n(на выбранном методе оплаты в аккаунте ZallaTix)");
                        }
                        else
                        {
                            throw new YandexQuickPaymentException(
                                code: response.Data!.Order!.ReasonCode!.ToString(),
                                message: $"Ошибка при оплате {paymentName}"
                            );
                        }
                    }

                    // Thread.Sleep blocks the calling thread and does not watch the token, so the
                    // real limit can exceed one minute by up to one sleep plus one request.
                    Thread.Sleep(1.Seconds());
                }
                while (!linkedCts.IsCancellationRequested);

                // Leaving the loop through cancellation is turned into OperationCanceledException,
                // so it joins the same catch as a cancellation thrown by the client call.
                throw new OperationCanceledException();
            }
            catch (OperationCanceledException)
            {
                // Every cancellation, whether timeout or caller ct, is reported as
                // PAYMENT_RETRY_LIMIT_EXCEEDED.
                throw new YandexQuickPaymentException(
                    nameof(YandexQuickPaymentException.PAYMENT_RETRY_LIMIT_EXCEEDED),
                    $"Ошибка при оплате {paymentName}"
                );
            }
        }

        public void EmergencyCancelPayment(
            decimal sum,
            Guid? orderId,
            Guid paymentTypeId,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
        }

        /// <summary>
        /// Refunds sum for the order and then waits for the REFUNDED status. A
        /// PaymentActionFailedException is rethrown as it is; any other error is logged and
        /// replaced with a generic one.
        /// </summary>
        public void ReturnPayment(
            decimal sum,
            Guid? orderId,
            Guid paymentTypeId,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
            // Declared outside the try so the catch can put the payment type name in its message
            // when it was already loaded.
            IPaymentType? paymentType = null;

            try
            {
                if (orderId == null)
                {
                    // Without an order id there is nothing to refund, so the method returns
                    // without any error.
                    return;
                }

                var order = PluginContext.Operations.GetOrderById(orderId.Value);

                // The refund and the polling both use this id, and the transactionId parameter of
                // this method is not used.
                var id = _priroTiaService.GetOrderId(order, PluginContext.Operations);

                paymentType = PluginContext.Operations.GetPaymentTypeById(paymentTypeId);

                Response<RefundResponse> response = _priroTiaClient.Refund(id, sum, _tokenSource.Token);

                if (response.StatusCode == 200)
                {
                    // The guest email is discarded. A timeout, missing reply or reason code throws
                    // YandexQuickPaymentException, which the catch below wraps.
                    CheckStatus(
                        transactionId: id,
                        paymentName: paymentType.Name,
                        guestEmail: out _,
                        ct: _tokenSource.Token,
                        statuses: PaymentStatus.REFUNDED
                    );
                }
                else
                {
                    // The service's reason text is appended under the failure message.
                    throw new PaymentActionFailedException(
                        $"Не удалось выполнить возврат для оплаты {paymentType.Name}" +
                        $"\r\n{response.Reason}",
                        false
                    );
                }
            }
            catch (Exception e)
            {
                // Logs every failure before deciding whether to rethrow or wrap it.
                _logger.Error(e, $"Run {nameof(ReturnPayment)} is failed");
                if (e is PaymentActionFailedException)
                    throw;
                // Falls back to the literal payment name when the failure happened before the
                // payment type was loaded.
                throw new PaymentActionFailedException($"Ошибка при оплате {paymentType?.Name ?? "Yandex quick pay"}",
                    false);
            }
        }

        public void OnPaymentAdded(
            IOrder order,
            IPaymentItem paymentItem,
            IUser cashier,
            IOperationService operationService,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
        }

        public bool OnPreliminaryPaymentEditing(
            IOrder order,
            IPaymentItem paymentItem,
            IUser cashier,
            IOperationService operationService,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
            // Returns false for every input.
            return false;
        }

        public void ReturnPaymentWithoutOrder(
            decimal sum,
            Guid? orderId,
            Guid paymentTypeId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IViewManager viewManager)
        {
        }

        #region Silent methods

        /// <summary>  
        /// Непосредственно платеж без сторонних окн, используется для сервера самообслуживания.  
        /// Также может понадобиться для авторизации по карте лояльности  
        /// Параметры соответствуют Pay  
        /// </summary>  
        public void PaySilently(
            decimal sum,
            IOrder order,
            IPaymentItem paymentItem,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IPaymentDataContext context)
        {
        }

        /// <summary>  
        /// Вызывается при необходимости отменить платеж, если платеж не прошли.  
        /// Параметры соответствуют EmergencyCancelPayment  
        /// </summary>  
        /// <param name="sum">Сумма платежа</param>  
        /// <param name="orderId">Id заказа, по которому оплата приняла неизвестный статус</param>  
        /// <param name="paymentTypeId">Id типа оплаты, которой был произведен платеж</param>  
        /// <param name="transactionId">Id транзакции произведенного платежа (передается из сброшенного в Pay значения)</param>  
        /// <param name="pointOfSale">Заведение, в котором производится отмена оплаты</param>  
        /// <param name="cashier">Пользователь, запустивший отмену оплаты</param>  
        /// <param name="printer">Объект чекопечатающей машины, на которую можно вывести квитанцию</param>  
        /// <param name="context">Контекст платежа</param>  
        public void EmergencyCancelPaymentSilently(
            decimal sum,
            Guid? orderId,
            Guid paymentTypeId,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IPaymentDataContext context)
        {
        }

        /// <summary>  
        /// Вызывается во время возврата платежа, если платеж был успешным.  
        /// Параметры соответствуют ReturnPayment  
        /// </summary>  
        /// <param name="sum">Сумма возврата</param>  
        /// <param name="orderId">Id заказа, по которому был проведен исходный платеж (возможно его отсутствие)</param>  
        /// <param name="paymentTypeId">Id типа оплаты, которой был проведен платеж</param>  
        /// <param name="transactionId">Id транзакции проведенного платежа (передается из сброшенного в Pay значения)</param>  
        /// <param name="pointOfSale">Заведение, в котором производится возврат</param>  
        /// <param name="cashier">Пользователь, запустивший возврат</param>  
        /// <param name="printer">Объект чекопечатающей машины, на которую можно вывести квитанцию</param>  
        /// <param name="context">Контекст платежа</param>  
        public void ReturnPaymentSilently(
            decimal sum,
            Guid? orderId,
            Guid paymentTypeId,
            Guid transactionId,
            IPointOfSale pointOfSale,
            IUser cashier,
            IReceiptPrinter printer,
            IPaymentDataContext context)
        {
        }

        /// <summary>  
        /// Проверка возможности произвести "бесшумный" автоматический платеж  
        /// Параметры соответствуют PaySilently  
        /// </summary>  
        /// <param name="sum">Сумма платежа</param>  
        /// <param name="orderId">Id заказа</param>  
        /// <param name="paymentTypeId">Id типа оплаты, которой должен был быть произведен платеж</param>  
        /// <param name="context">Контекст платежа. Если автоплатеж вызван в результате проведения платежа, то PaymentDataContext.TransactionId будет содержать TransactionId платежа</param>  
        /// <returns>Признак возможности автоматического платежа</returns>  
        public bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context)
        {
            // Returns false for every input, whatever the sum, order or context.
            return false;
        }

        #endregion

        public void OnPaymentDeleting(
            IOrder order,
            IPaymentItem paymentItem,
            IUser cashier,
            IOperationService operationService,
            IReceiptPrinter printer,
            IViewManager viewManager,
            IPaymentDataContext context)
        {
        }

        public string PaymentSystemKey => Key;

        public string PaymentSystemName => Key;

        /// <summary>
        /// Registers this processor with the host and returns the registration handle for the
        /// caller to dispose. On a license restriction or any other exception it logs the error and
        /// returns null, so the caller must handle a null result.
        /// </summary>
        public IDisposable Register()
        {
            IDisposable disposable = null;

            try
            {
                //регистрация платежного процессора
                disposable =
                    PluginContext.Operations.RegisterPaymentSystem(
                        this,
                        false,
                        default(FiscalPaymentTypeGroup));

                Serilog.Log.Information("{ProcessorName} was registered.", nameof(PriroTiaPaymentProcessor));
            }
            catch (LicenseRestrictionException e)
            {
                Serilog.Log.Error(e, "{ProcessorName} was not registered.", nameof(PriroTiaPaymentProcessor));
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, e.Message);
            }

            return disposable;
        }
    }
}
