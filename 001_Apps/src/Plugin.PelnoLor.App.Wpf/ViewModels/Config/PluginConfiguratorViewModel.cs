/*
 * Binds the plugin feature switches to a PluginConfiguratorModel it creates itself. It offers a
 * save command guarded by the model and a close command.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models.Config;

namespace Plugin.PelnoLor.App.Wpf.ViewModels.Config
{
    internal sealed class PluginConfiguratorViewModel : BaseViewModel
    {
        public new PluginConfiguratorModel Model => base.Model as PluginConfiguratorModel;


        public bool EnabledBonusWriteOff
        {
            // Each flag reads false when no model is attached.
            get => Model?.EnabledBonusWriteOff ?? false;
            set => Model.EnabledBonusWriteOff = value;
        }

        public bool EnabledChequeProcessor
        {
            get => Model?.EnabledChequeProcessor ?? false;
            set => Model.EnabledChequeProcessor = value;
        }

        public bool EnabledMtsCashback
        {
            get => Model?.EnabledMtsCashback ?? false;
            set => Model.EnabledMtsCashback = value;
        }

        public bool EnabledMtsPremium
        {
            get => Model?.EnabledMtsPremium ?? false;
            set => Model.EnabledMtsPremium = value;
        }


        public RelayCommand ApplyCommand
        {
            get => new RelayCommand(Model.ConfigSave, Model.CanConfigSave);
        }

        public RelayCommand CloseCommand
        {
            // Window is looked up only when the command runs, and nothing happens if it is null.
            get => new RelayCommand(_ => Window?.Close());
        }


        public PluginConfiguratorViewModel() : base()
        {
            base.Model = new PluginConfiguratorModel();
        }
    }
}
