/*
 * Callers send with SendAsync, then pass the reply to ReadAsync to parse it as T; disposing ends
 * the client.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Clients.General.HttpClient.Models.Configurations;

namespace Clients.General.HttpClient.Interfaces
{
    /// <summary>
    /// An HTTP client that sends and reads JSON.
    /// </summary>
    public interface IGenericHttpClient : IDisposable
    {
        /// <summary>
        /// YPayClient receives this delegate and calls it once with its own options.
        /// </summary>
        delegate IGenericHttpClient Factory(HttpClientOptions options);

        Task<HttpResponseMessage> SendAsync(HttpMethod method, string requestUri, object content = null, CancellationToken cancellationToken = default);

        Task<T> ReadAsync<T>(HttpResponseMessage response);
    }
}
