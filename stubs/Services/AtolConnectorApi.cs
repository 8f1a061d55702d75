// Stand-in for the Atol connector API, which prints fiscal receipts, and for the plugin's remote settings: kept in memory.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Stubs.Services
{
    public class AtolConnectorApi
    {
        private readonly object _sync = new object();

        /// <summary>The receipts taken, by their external id.</summary>
        public Dictionary<string, JObject> Fiscalizations { get; } = new Dictionary<string, JObject>();

        /// <summary>The external ids of the receipts refunded.</summary>
        public HashSet<string> Refunds { get; } = new HashSet<string>();

        public StubResponse Handle(StubRequest request)
        {
            if (request.Method != "POST" || !request.Path.StartsWith("api/v1/fiscalization/advance"))
                return null;
            var body = JObject.Parse(request.Body);
            var externalId = (string)body["external_id"];
            lock (_sync)
            {
                if (request.Path == "api/v1/fiscalization/advance")
                {
                    if (string.IsNullOrEmpty(externalId) || Fiscalizations.ContainsKey(externalId))
                        return StubResponse.Status(409, new { message = $"receipt {externalId} exists" });
                    Fiscalizations[externalId] = body;
                    return StubResponse.Status(202, new { external_id = externalId });
                }

                if (request.Path != "api/v1/fiscalization/advance/refund")
                    return null;
                if (externalId == null || !Fiscalizations.ContainsKey(externalId))
                    return StubResponse.Status(404, new { message = $"receipt {externalId} not found" });
                return Refunds.Add(externalId)
                    ? StubResponse.Status(202, new { external_id = externalId })
                    : StubResponse.Status(409, new { message = $"receipt {externalId} refunded already" });
            }
        }
    }

    public class RemoteConfigApi
    {
        /// <summary>The plugin settings kept for each store department.</summary>
        public Dictionary<string, JObject> PluginConfigs { get; } = new Dictionary<string, JObject>();

        public StubResponse Handle(StubRequest request)
        {
            const string prefix = "api/v1/plugin-configs/";
            if (request.Method != "GET" || !request.Path.StartsWith(prefix))
                return null;
            lock (PluginConfigs)
                return PluginConfigs.TryGetValue(request.Path.Substring(prefix.Length), out var config)
                    ? StubResponse.Ok(config)
                    : StubResponse.Status(404, new { message = "no settings for this department" });
        }
    }
}
