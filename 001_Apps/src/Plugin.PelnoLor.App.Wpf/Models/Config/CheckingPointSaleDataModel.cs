namespace Plugin.PelnoLor.App.Wpf.Models.Config
{
    /// <summary>The address of the point of sale, which PelnoLor gets with each purchase.</summary>
    public sealed class CheckingPointSaleDataModel : PluginSettingsModel
    {
        public string Address
        {
            get => Config.PointOfSaleAddress;
            set => Set(c => c.PointOfSaleAddress = value?.Trim(), nameof(Address));
        }

        public void Apply() => Save();

        public void Cancel()
        {
            Reload();
            OnPropertyChanged(nameof(Address));
        }
    }
}
