/*
 * Wraps Json.NET with settings fixed at construction: the formatting applies when writing, and the
 * null handling applies to both writing and reading. With default options the output is compact
 * and nulls are written out as null.
 */
using Clients.General.HttpClient.Interfaces;
using Clients.General.HttpClient.Models.Configurations;
using Newtonsoft.Json;

namespace Clients.General.HttpClient
{
    public class SerializeService : ISerializeService
    {
        private readonly JsonSerializerSettings _settings;
        private readonly Formatting _formatting;

        public SerializeService(JsonConvertOptions options)
        {
            _formatting = options.Formatting;
            _settings = new JsonSerializerSettings { NullValueHandling = options.NullValueHandling };
        }

        public string Serialize(object value) => JsonConvert.SerializeObject(value, _formatting, _settings);

        public T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, _settings);
    }
}
