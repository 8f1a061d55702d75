/*
 * Fetches the plugin settings kept remotely for the store department, merges them over the local
 * plugin settings, saves them to the file and makes them the plugin's current settings. The server
 * comes from the plugin settings and the department id from the PelnoLor settings. A failed or
 * empty fetch changes nothing.
 */
using System;
using Newtonsoft.Json;
using Plugin.PelnoLor.App.Helpers.Config;
using RestSharp;
using Serilog;

namespace Plugin.PelnoLor.App.Services
{
    /// <summary>
    /// The plugin's settings kept remotely for its store department: fetched and saved over the local ones.
    /// </summary>
    public class RemoteConfigService
    {
        private const string UriPathForPluginConfig = "api/v1/plugin-configs/{0}";

        private readonly PluginConfigLoader _pluginConfigLoader;
        private readonly PelnoLorConfigLoader _pelnoLorConfigLoader;

        public RemoteConfigService(PluginConfigLoader pluginConfigLoader, PelnoLorConfigLoader pelnoLorConfigLoader)
        {
            _pluginConfigLoader = pluginConfigLoader;
            _pelnoLorConfigLoader = pelnoLorConfigLoader;
        }

        public void GetAndSaveRemoteConfigs()
        {
            var config = _pluginConfigLoader.Load();
            // With cached set, the last PelnoLor settings loaded are reused; the file is read only
            // when none are cached.
            var departmentId = _pelnoLorConfigLoader.Load(true).StoreDepartmentId;
            if (string.IsNullOrWhiteSpace(config.RemoteConfigServer) || string.IsNullOrWhiteSpace(departmentId))
                return;

            using var client = new RestClient(new RestClientOptions(config.RemoteConfigServer) { MaxTimeout = 30000 });
            var response = client.Execute(new RestRequest(string.Format(UriPathForPluginConfig, Uri.EscapeDataString(departmentId))));
            if (!response.IsSuccessful || string.IsNullOrWhiteSpace(response.Content))
            {
                Log.Warning("Remote settings of department {DepartmentId} were not fetched: {StatusCode} {Error}",
                    departmentId, (int)response.StatusCode, response.ErrorMessage);
                return;
            }

            // Only keys present in the answer overwrite the local values. Lists marked Replace,
            // such as the internet check hosts, are swapped whole rather than appended to.
            JsonConvert.PopulateObject(response.Content, config);
            _pluginConfigLoader.Save(config);
            PluginContext.Config = config;
            Log.Information("Remote settings of department {DepartmentId} saved", departmentId);
        }
    }
}
