/*
 * Gives a settings window four on/off plugin switches. Each getter reads the loaded config, and
 * each setter edits it in memory through the base Set, which also raises the change notice.
 * Nothing is written until ConfigSave: it saves through the loader, makes the plugin use the new
 * config, and then closes the window if a view model is attached.
 */
namespace Plugin.PelnoLor.App.Wpf.Models.Config
{
    public sealed class PluginConfiguratorModel : PluginSettingsModel
    {
        public bool EnabledBonusWriteOff
        {
            get => Config.EnabledBonusWriteOff;
            set => Set(c => c.EnabledBonusWriteOff = value, nameof(EnabledBonusWriteOff));
        }

        public bool EnabledChequeProcessor
        {
            get => Config.EnabledChequeProcessor;
            set => Set(c => c.EnabledChequeProcessor = value, nameof(EnabledChequeProcessor));
        }

        public bool EnabledMtsCashback
        {
            get => Config.EnabledMtsCashback;
            set => Set(c => c.EnabledMtsCashback = value, nameof(EnabledMtsCashback));
        }

        public bool EnabledMtsPremium
        {
            get => Config.EnabledMtsPremium;
            set => Set(c => c.EnabledMtsPremium = value, nameof(EnabledMtsPremium));
        }

        /// <summary>
        /// Saving is never blocked, because this check returns true for any parameter.
        /// </summary>
        public bool CanConfigSave(object parameter) => true;

        public void ConfigSave(object parameter)
        {
            // Save runs before the window closes, so the new settings are stored and in use by the
            // time the window goes away.
            Save();
            ViewModel?.CloseWindow();
        }
    }
}
