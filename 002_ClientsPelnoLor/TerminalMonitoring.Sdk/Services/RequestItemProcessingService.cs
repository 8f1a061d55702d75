/*
 * Logs a warning for a request that threw, answered with a non-success status, or took longer than
 * three seconds; a quick successful request leaves no trace.
 */
using System;
using System.Net.Http;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;

namespace TerminalMonitoring.Sdk.Services
{
    /// <summary>
    /// Writes every failed or slow request to the log.
    /// </summary>
    public class RequestItemProcessingService : IRequestItemProcessingService
    {
        private static readonly TimeSpan SlowRequest = TimeSpan.FromSeconds(3);

        private readonly ILogger _logger;

        public RequestItemProcessingService(ILogger logger)
        {
            _logger = logger ?? Log.Logger;
        }

        /// <summary>
        /// The checks run in order and at most one warning is written, so a slow failure is
        /// reported as a failure. A success at 2999 ms is silent and one at 3001 ms is slow;
        /// exactly 3000 ms is not.
        /// </summary>
        public void Process(HttpRequestMessage request, HttpResponseMessage response, TimeSpan duration, Exception exception = null)
        {
            if (exception != null)
                _logger.Warning(exception, "Request {Method} {Uri} failed after {Duration} ms", request.Method, request.RequestUri, (int)duration.TotalMilliseconds);
            else if (response == null || !response.IsSuccessStatusCode)
                _logger.Warning("Request {Method} {Uri} answered {StatusCode} after {Duration} ms", request.Method, request.RequestUri, (int?)response?.StatusCode, (int)duration.TotalMilliseconds);
            else if (duration > SlowRequest)
                _logger.Warning("Request {Method} {Uri} took {Duration} ms", request.Method, request.RequestUri, (int)duration.TotalMilliseconds);
        }
    }
}
