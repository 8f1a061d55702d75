/*
 * Loads and saves PluginConfig from PluginConfig.json in the given folder.
 */
namespace Plugin.PelnoLor.App.Helpers.Config
{
    public class PluginConfigLoader : ConfigLoader<PluginConfig>
    {
        public PluginConfigLoader(string folder) : base(folder, "PluginConfig.json")
        {
        }
    }
}
