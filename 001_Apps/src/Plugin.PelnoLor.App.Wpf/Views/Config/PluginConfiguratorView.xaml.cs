/*
 * Plugin settings window, whose view model provides the switches and the save action.
 */
using Plugin.PelnoLor.App.Wpf.ViewModels.Config;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views.Config
{
    public partial class PluginConfiguratorView : PluginWindow
    {
        private PluginConfiguratorView(PluginConfiguratorViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// A new view model is built on each call, so the window always starts from the settings as
        /// loaded.
        /// </summary>
        internal static PluginConfiguratorView Generator(IViewManager viewManager) => new PluginConfiguratorView(new PluginConfiguratorViewModel());
    }
}
