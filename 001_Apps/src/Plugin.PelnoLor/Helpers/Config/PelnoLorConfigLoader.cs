/*
 * Loads and saves PelnoLorConfig from PelnoLorConfig.json in the given folder.
 */
namespace Plugin.PelnoLor.App.Helpers.Config
{
    public class PelnoLorConfigLoader : ConfigLoader<PelnoLorConfig>
    {
        public PelnoLorConfigLoader(string folder) : base(folder, "PelnoLorConfig.json")
        {
        }
    }
}
