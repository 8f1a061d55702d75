/*
 * Kiosk settings window, set up from a config handed in by the caller rather than one loaded by
 * the model.
 */
using Plugin.PelnoLor.App.Helpers.Config;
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

        internal static KioskConfiguratorView Generator(PelnoLorConfig config)
        {
            var viewModel = new KioskConfiguratorViewModel();
            // The config is set on the model first, then CreateCode runs with a null parameter,
            // and only after both is the window built.
            viewModel.Model.Config = config;
            viewModel.Model.CreateCode(null);
            return new KioskConfiguratorView(viewModel);
        }
    }
}
