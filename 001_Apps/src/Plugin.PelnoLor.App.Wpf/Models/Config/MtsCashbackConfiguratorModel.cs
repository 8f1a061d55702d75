namespace Plugin.PelnoLor.App.Wpf.Models.Config
{
    /// <summary>The MTS cashback: whether the plugin takes the gifts of MTS cashback codes.</summary>
    public sealed class MtsCashbackConfiguratorModel : PluginSettingsModel
    {
        public bool EnabledMtsCashback
        {
            get => Config.EnabledMtsCashback;
            set => Set(c => c.EnabledMtsCashback = value, nameof(EnabledMtsCashback));
        }

        public void Apply()
        {
            Save();
            ViewModel?.CloseWindow();
        }

        public void Cancel() => ViewModel?.CloseWindow();
    }
}
