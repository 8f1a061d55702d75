/*
 * Builds a client from options, as IGenericHttpClient.Factory does through a delegate.
 */
using Clients.General.HttpClient.Models.Configurations;

namespace Clients.General.HttpClient.Interfaces
{
    public interface IGenericHttpClientFactory
    {
        IGenericHttpClient Create(HttpClientOptions options);
    }
}
