/*
 * Builds the Polly resilience pipelines used around payment calls. The payment pipeline retries
 * when the payment token fails, discarding the stored token before each retry. The network
 * pipeline retries on NetworkConnectException. The status pipeline keeps polling while an order is
 * pending, bounded by a one-minute overall timeout. Each call builds a new pipeline, and every
 * retry waits a fixed one second.
 */
using System;
using System.Threading.Tasks;
using Plugin.Sdk.Extensions;
using Polly;
using Polly.Retry;
using Resto.Front.Api;
using Serilog;
using ZallaTix.Sdk.Enums;
using ZallaTix.Sdk.Exceptions;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.Models;
using ZallaTix.Sdk.Processors;

namespace ZallaTix.Sdk.Extensions
{
    public static class RetryPolicyExtension
    {
        /// <summary>
        /// Default number of retries after the first call, so up to six executions in total.
        /// </summary>
        private static readonly int _maxAttempts = 5;

        /// <summary>
        /// Pipeline для выполнения платежа с повторными попытками в случае ошибки токена.
        /// </summary>
        public static ResiliencePipeline<YandexTransaction> GetPaymentPipeline(
            Guid orderId,
            IOperationService operationService,
            IYPayService priroTiaService,
            ILogger logger = null)
        {
            return new ResiliencePipelineBuilder<YandexTransaction>()
                .AddRetry(new RetryStrategyOptions<YandexTransaction>
                {
                    MaxRetryAttempts = _maxAttempts,
                    Delay = 1.Seconds(),
                    ShouldHandle = args =>
                    {
                        // A token failure is recognised either as a thrown exception or as a
                        // returned Failed transaction that carries that exception; any other
                        // outcome, including other exceptions, ends the pipeline with that outcome
                        // unchanged.
                        var isTokenError =
                            args.Outcome.Exception is YandexQuickPaymentTokenException ||
                            (args.Outcome.Result?.Status == YandexTransactionStatus.Failed &&
                             args.Outcome.Result.Exception is YandexQuickPaymentTokenException);
                        return new ValueTask<bool>(isTokenError);
                    },
                    OnRetry = args =>
                    {
                        // When the failure came back as a Failed result rather than a throw,
                        // Outcome.Exception is null and the entry is logged without an exception.
                        logger?.Error(args.Outcome.Exception, "[{processor}:{method}] Error execute payment. Attempt: {count}",
                            nameof(PriroTiaPaymentProcessor), nameof(PriroTiaPaymentProcessor.Pay), args.AttemptNumber);
                        // Removing the token (while keeping the payment item) before the next
                        // attempt lets the retried payment work without the failed token.
                        priroTiaService.RemoveYToken(orderId: orderId, removePaymentItem: false, operationService: operationService);
                        // default of ValueTask is an already completed task.
                        return default;
                    }
                })
                .Build();
        }
        
        /// <summary>
        /// Pipeline для повторной попытки при ошибке сети.
        /// </summary>
        public static ResiliencePipeline GetNetworkPipeline(
            string method,
            int? maxAttempts = null,
            ILogger logger = null)
        {
            // Non-generic, so it wraps calls of any result type; a null maxAttempts means five
            // retries, and zero disables retrying.
            return new ResiliencePipelineBuilder()
                .AddRetry(new RetryStrategyOptions
                {
                    MaxRetryAttempts = maxAttempts ?? _maxAttempts,
                    ShouldHandle = args =>
                    {
                        // Only the exception type is checked; returned results never cause a
                        // retry.
                        var shouldRetry = args.Outcome.Exception is NetworkConnectException;
                        return new ValueTask<bool>(shouldRetry);
                    },
                    Delay = 1.Seconds(),
                    OnRetry = args =>
                    {
                        logger?.Error(args.Outcome.Exception,
                            "[{processor}:{method}] Error network connect. Attempt: {attempt}",
                            nameof(PriroTiaPaymentProcessor), method, args.AttemptNumber);
                        return default;
                    }
                })
                .Build();
        }
        
        /// <summary>
        /// Pipeline для ожидания статуса платежа с таймаутом 1 минута и повторной попыткой при статусе PENDING.
        /// Также повторяет при ошибке сети.
        /// </summary>
        public static ResiliencePipeline<Response<StatusResponse>> GetCheckStatusPipeline(
            ILogger logger = null)
        {
            // The timeout is added first, so it is the outer strategy: the one-minute budget
            // covers all attempts and delays together. Because MaxRetryAttempts is int.MaxValue,
            // the timeout is what stops polling, by throwing TimeoutRejectedException. For
            // example, an order that stays PENDING is fetched again about once a second, plus call
            // time, until the minute runs out.
            return new ResiliencePipelineBuilder<Response<StatusResponse>>()
                .AddTimeout(1.Minutes())
                .AddRetry(new RetryStrategyOptions<Response<StatusResponse>>
                {
                    MaxRetryAttempts = int.MaxValue,
                    Delay = 1.Seconds(),
                    ShouldHandle = args =>
                    {
                        // Repeats while the status is PENDING and no reason code is set; a PENDING
                        // order with a reason code, any other status, or a null response, data or
                        // order is returned at once.
                        var shouldRetry = args.Outcome.Exception is NetworkConnectException ||
                                          (args.Outcome.Result?.Data?.Order?.PaymentStatus == Enums.PaymentStatus.PENDING &&
                                           args.Outcome.Result.Data.Order.ReasonCode == null);
                        return new ValueTask<bool>(shouldRetry);
                    },
                    OnRetry = args =>
                    {
                        // Pending-status retries have no exception, so they are also logged as
                        // network errors, with a null exception.
                        logger?.Error(args.Outcome.Exception,
                            "[{processor}:{method}] Error network connect. Attempt: {attempt}",
                            nameof(PriroTiaPaymentProcessor), nameof(PriroTiaPaymentProcessor.CheckStatus), args.AttemptNumber);
                        return default;
                    }
                })
                .Build();
        }
    }
}
