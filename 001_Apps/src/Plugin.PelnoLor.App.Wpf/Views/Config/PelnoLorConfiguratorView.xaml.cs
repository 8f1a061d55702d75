/*
 * PelnoLor settings window, built with a new view model on each call.
 */
using Plugin.PelnoLor.App.Wpf.ViewModels.Config;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views.Config
{
    public partial class PelnoLorConfiguratorView : PluginWindow
    {
        private PelnoLorConfiguratorView(PelnoLorConfiguratorViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// The view manager argument is not passed on; the view model is built with no arguments.
        /// </summary>
        internal static PelnoLorConfiguratorView Generator(IViewManager viewManager) => new PelnoLorConfiguratorView(new PelnoLorConfiguratorViewModel());
    }
}
