using Plugin.PelnoLor.App.Wpf.ViewModels.Config;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views.Config
{
    public partial class KioskConfiguratorView : PluginWindow
    {
        private KioskConfiguratorView(KioskConfiguratorViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        internal static KioskConfiguratorView Generator() => new KioskConfiguratorView(new KioskConfiguratorViewModel());
    }
}
