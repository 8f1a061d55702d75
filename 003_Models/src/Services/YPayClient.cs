/*
 * Calls four QuickPay endpoints over one IGenericHttpClient built at construction from the
 * configured server and an Api-Key header. Each public method forms a path, escaping the
 * transaction id into it, picks a body and hands off to Send. Send blocks on sending and reading
 * and wraps the reply in Response<T>. Transport failures and timeouts give null, while a
 * cancellation the caller asked for propagates.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using Clients.General.HttpClient.Interfaces;
using Clients.General.HttpClient.Models.Configurations;
using Serilog;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.Models;
using ZallaTix.Sdk.Models.YandexModels;

namespace ZallaTix.Sdk.Services
{
    /// <summary>
    /// The QuickPay API over the HTTP client that <c>NinjectHttpClientModule</c> binds.
    /// </summary>
    public class YPayClient : IYPayClient, IDisposable
    {
        /// <summary>
        /// These paths are relative to configuration.Server; {0} takes the escaped transaction id,
        /// e.g. "a/b" gives api/merchant/v1/orders/a%2Fb.
        /// </summary>
        private const string UriPathForPay = "api/merchant/v1/quickpay/orders";
        private const string UriPathForOrder = "api/merchant/v1/orders/{0}";
        private const string UriPathForRollback = "api/merchant/v1/orders/{0}/rollback";
        private const string UriPathForRefund = "api/merchant/v2/orders/{0}/refund";

        private readonly PriroTiaConfiguration _configuration;
        private readonly IGenericHttpClient _httpClient;
        private readonly ILogger _logger;

        public YPayClient(PriroTiaConfiguration configuration, IGenericHttpClient.Factory httpClientFactory, ILogger logger)
        {
            _configuration = configuration;
            _logger = logger ?? Log.Logger;
            // The key goes into the client's default headers once, so a changed AuthorizationToken
            // takes effect only in a new YPayClient.
            _httpClient = httpClientFactory(new HttpClientOptions
            {
                BaseAddress = configuration.Server,
                Headers = { ["Authorization"] = $"Api-Key {configuration.AuthorizationToken}" }
            });
        }

        public Response<PaymentResponse> Pay(string transactionId, decimal sum, string token)
        {
            // QuickPay takes roubles: without a regional culture the order is priced in them.
            var culture = string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name) ? new CultureInfo("ru-RU") : CultureInfo.CurrentCulture;
            return Send<PaymentResponse>(HttpMethod.Post, UriPathForPay, new Order(transactionId, sum, 1, token, culture));
        }

        public Response<StatusResponse> CheckStatus(string transactionId, CancellationToken cancellationToken = default) =>
            Send<StatusResponse>(HttpMethod.Get, string.Format(UriPathForOrder, Uri.EscapeDataString(transactionId)), null, cancellationToken);

        public Response<RollbackResponse> Rollback(string transactionId) =>
            Send<RollbackResponse>(HttpMethod.Post, string.Format(UriPathForRollback, Uri.EscapeDataString(transactionId)), new { });

        public Response<RefundResponse> Refund(string transactionId, decimal sum, CancellationToken cancellationToken = default) =>
            Send<RefundResponse>(HttpMethod.Post, string.Format(UriPathForRefund, Uri.EscapeDataString(transactionId)), new RefundRequest
            {
                BranchId = _configuration.BranchId,
                ExternalOperationId = Guid.NewGuid().ToString(),
                RefundAmount = sum.ToString(CultureInfo.InvariantCulture)
            }, cancellationToken);

        private Response<T> Send<T>(HttpMethod method, string uri, object body, CancellationToken cancellationToken = default) where T : class
        {
            try
            {
                using var response = _httpClient.SendAsync(method, uri, body, cancellationToken).GetAwaiter().GetResult();
                // A blank body becomes an empty Response<T> rather than null.
                var result = _httpClient.ReadAsync<Response<T>>(response).GetAwaiter().GetResult() ?? new Response<T>();
                // Only a status the body left at 0 is taken from HTTP, e.g. a 404 with a blank
                // body gives 404.
                if (result.StatusCode == 0)
                    result.StatusCode = (int)response.StatusCode;
                return result;
            }
            catch (Exception exception) when (exception is HttpRequestException || (exception is OperationCanceledException && !cancellationToken.IsCancellationRequested))
            {
                // HttpClient reports a timeout as a cancellation while the caller's token stays
                // uncancelled, so timeouts land here along with transport errors.
                _logger.Warning(exception, "QuickPay {Method} {Uri} could not be reached", method, uri);
                return null;
            }
        }

        public void Dispose() => _httpClient.Dispose();
    }
}
