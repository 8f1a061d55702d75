using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Clients.General.HttpClient.Models.Configurations;

namespace Clients.General.HttpClient.Interfaces
{
    public interface ISerializeService
    {
        string Serialize(object value);

        T Deserialize<T>(string json);
    }
}
