/*
 * Sends JSON requests and reads JSON replies through one HttpClient built from HttpClientOptions.
 * Each request passes first through the given LoggerMessageHandler and then through a plain
 * HttpClientHandler. Bodies are written and replies parsed by the same ISerializeService, so both
 * share its settings. Dispose disposes the inner HttpClient.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Clients.General.HttpClient.Interfaces;
using Clients.General.HttpClient.Models.Configurations;
using ZallaTix.Sdk.DelegatingHandlers;

namespace Clients.General.HttpClient
{
    public class GenericHttpClient : IGenericHttpClient
    {
        private readonly System.Net.Http.HttpClient _client;
        private readonly ISerializeService _serializeService;

        public GenericHttpClient(HttpClientOptions options, ISerializeService serializeService, LoggerMessageHandler loggerMessageHandler)
        {
            _serializeService = serializeService;
            loggerMessageHandler.InnerHandler = new HttpClientHandler();
            _client = new System.Net.Http.HttpClient(loggerMessageHandler)
            {
                BaseAddress = new Uri(options.BaseAddress),
                Timeout = options.Timeout
            };
            foreach (var header in options.Headers)
                _client.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
        }

        public Task<HttpResponseMessage> SendAsync(HttpMethod method, string requestUri, object content = null, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(method, requestUri);
            // Without content no body is sent; otherwise the object goes out as UTF-8 JSON.
            if (content != null)
                request.Content = new StringContent(_serializeService.Serialize(content), Encoding.UTF8, "application/json");
            return _client.SendAsync(request, cancellationToken);
        }

        public async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // An empty or blank body yields default(T), e.g. null for a class, instead of a parse
            // error.
            return string.IsNullOrWhiteSpace(json) ? default : _serializeService.Deserialize<T>(json);
        }

        public void Dispose() => _client.Dispose();
    }
}
