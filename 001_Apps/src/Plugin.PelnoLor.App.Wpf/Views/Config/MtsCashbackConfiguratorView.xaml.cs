/*
 * MTS cashback settings window, built with a new view model that creates its own model.
 */
using Plugin.PelnoLor.App.Wpf.ViewModels.Config;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views.Config
{
    public partial class MtsCashbackConfiguratorView : PluginWindow
    {
        private MtsCashbackConfiguratorView(MtsCashbackConfiguratorViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// The view model builds its own model, so nothing from the caller reaches it.
        /// </summary>
        internal static MtsCashbackConfiguratorView Generator(IViewManager viewManager) => new MtsCashbackConfiguratorView(new MtsCashbackConfiguratorViewModel());
    }
}
