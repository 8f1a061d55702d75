using System;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Wpf.Base;
using Serilog;

namespace Plugin.PelnoLor.App.Wpf.Models.Config
{
    /// <summary>The plugin's settings, loaded and saved through its settings loader.</summary>
    public abstract class PluginSettingsModel : BaseModel
    {
        protected PluginSettingsModel()
        {
            Config = Loader.Load();
        }

        protected static PluginConfigLoader Loader => PluginContext.Kernel.Get<PluginConfigLoader>();

        protected PluginConfig Config { get; private set; }

        protected void Set(Action<PluginConfig> change, string propertyName)
        {
            change(Config);
            OnPropertyChanged(propertyName);
        }

        /// <summary>Saves the settings; the plugin goes on with them.</summary>
        protected void Save()
        {
            Loader.Save(Config);
            PluginContext.Config = Config;
            Log.Information("Plugin settings saved");
        }

        /// <summary>Forgets what was entered: the saved settings again.</summary>
        protected void Reload() => Config = Loader.Load();
    }
}
