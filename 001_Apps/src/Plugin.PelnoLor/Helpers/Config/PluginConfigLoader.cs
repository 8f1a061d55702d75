using System;
using System.IO;
using Newtonsoft.Json;
using Serilog;

namespace Plugin.PelnoLor.App.Helpers.Config
{
    public class PluginConfigLoader : ConfigLoader<PluginConfig>
    {
        public PluginConfigLoader(string folder) : base(folder, "PluginConfig.json")
        {
        }
    }
}
