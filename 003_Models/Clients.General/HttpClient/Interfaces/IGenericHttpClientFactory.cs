using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Clients.General.HttpClient.Models.Configurations;

namespace Clients.General.HttpClient.Interfaces
{
    public interface IGenericHttpClientFactory
    {
        IGenericHttpClient Create(HttpClientOptions options);
    }
}
