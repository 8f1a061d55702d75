using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace ZallaTix.Sdk.DelegatingHandlers
{
    /// <summary>
    /// Writes each request and its answer to the log.
    /// </summary>
    public class LoggerMessageHandler : DelegatingHandler
    {
        private readonly ILogger _logger;

        public LoggerMessageHandler(ILogger logger = null)
        {
            _logger = logger ?? Log.Logger;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content == null ? null : await request.Content.ReadAsStringAsync().ConfigureAwait(false);
            _logger.Information("{Method} {Uri} {Body}", request.Method, request.RequestUri, body);
            var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            var answer = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            _logger.Information("{Method} {Uri}: {StatusCode} {Answer}", request.Method, request.RequestUri, (int)response.StatusCode, answer);
            return response;
        }
    }
}
