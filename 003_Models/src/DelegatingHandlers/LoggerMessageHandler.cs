using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace ZallaTix.Sdk.DelegatingHandlers
{
    /// <summary>
    /// Writes each request and its answer to the log; not the request's body, which may hold a sale token.
    /// </summary>
    public class LoggerMessageHandler : DelegatingHandler
    {
        private readonly ILogger _logger;

        public LoggerMessageHandler(ILogger logger = null)
        {
            _logger = logger ?? Log.Logger;
        }

        /// <summary>
        /// The request line is logged before sending, so a request that throws leaves only that
        /// first line.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            _logger.Information("{Method} {Uri}", request.Method, request.RequestUri);
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // ReadAsStringAsync buffers the content, so the caller can still read the answer after
            // it has been logged.
            var answer = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            _logger.Information("{Method} {Uri}: {StatusCode} {Answer}", request.Method, request.RequestUri, (int)response.StatusCode, answer);
            return response;
        }
    }
}
