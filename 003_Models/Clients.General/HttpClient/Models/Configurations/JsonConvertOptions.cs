/*
 * Json.NET settings read by SerializeService; left unset they are None and Include.
 */
using Newtonsoft.Json;

namespace Clients.General.HttpClient.Models.Configurations
{
    public class JsonConvertOptions
    {
        public Formatting Formatting { get; set; }

        public NullValueHandling NullValueHandling { get; set; }
    }
}
