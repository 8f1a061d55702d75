/*
 * An HTTP message handler that times each request and, when it ends, passes the request, the
 * response or exception and the elapsed time to an optional monitoring service. It creates its own
 * HttpClientHandler as the inner handler, so it is the last handler in the chain before sending.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.General.HttpClient.DelegatingHandlers
{
    /// <summary>
    /// Times each request and hands it to the terminal's monitoring.
    /// </summary>
    public class MonitoringMessageHandler : DelegatingHandler
    {
        private readonly ILogger _logger;
        private readonly IRequestItemProcessingService _processingService;

        /// <summary>
        /// A null logger falls back to the static Serilog logger; a null processing service turns
        /// monitoring off.
        /// </summary>
        public MonitoringMessageHandler(ILogger logger, IRequestItemProcessingService processingService)
            : base(new HttpClientHandler())
        {
            _logger = logger ?? Log.Logger;
            _processingService = processingService;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var stopwatch = Stopwatch.StartNew();
            try
            {
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                _logger.Debug("{Method} {Uri}: {StatusCode} in {Duration} ms", request.Method, request.RequestUri, (int)response.StatusCode, stopwatch.ElapsedMilliseconds);
                // Called for every answered request, error statuses included; only exceptions take
                // the other path.
                _processingService?.Process(request, response, stopwatch.Elapsed);
                return response;
            }
            catch (Exception exception)
            {
                // Reported with a null response, then rethrown unchanged so the caller still sees
                // the original error, cancellation included.
                _processingService?.Process(request, null, stopwatch.Elapsed, exception);
                throw;
            }
        }
    }
}
