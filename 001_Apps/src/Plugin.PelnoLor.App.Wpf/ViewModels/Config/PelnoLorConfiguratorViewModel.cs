/*
 * Binds the main plugin configuration window to a PelnoLorConfiguratorModel it creates itself. It
 * exposes server, PIN, department and access state, and commands whose can-execute checks come
 * from the model.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Enums;
using Plugin.PelnoLor.App.Wpf.Models.Config;

namespace Plugin.PelnoLor.App.Wpf.ViewModels.Config
{
    internal sealed class PelnoLorConfiguratorViewModel : BaseViewModel
    {
        public new PelnoLorConfiguratorModel Model => base.Model as PelnoLorConfiguratorModel;


        public string Server
        {
            get => Model?.Server;
            set => Model.Server = value;
        }

        public string PinCode
        {
            get => Model?.PinCode;
            set => Model.PinCode = value;
        }

        public string StoreDepartmentId
        {
            get => Model?.StoreDepartmentId;
            set => Model.StoreDepartmentId = value;
        }

        public string StoreDepartmentKey
        {
            get => Model?.StoreDepartmentKey;
            set => Model.StoreDepartmentKey = value;
        }

        public AccessStatus Access
        {
            // Falls back to AccessStatus.None when no model is attached.
            get => Model?.Access ?? AccessStatus.None;
            set => Model.Access = value;
        }


        public RelayCommand OpenKioskConfiguratorCommand
        {
            // Each command pairs a model action with its can-execute method, so availability is
            // decided by the model.
            get => new RelayCommand(Model.OpenKioskConfigurator, Model.CanOpenKioskConfigurator);
        }

        public RelayCommand CheckAccessCommand
        {
            get => new RelayCommand(Model.CheckAccess, Model.CanCheckAccess);
        }

        public RelayCommand ApplyCommand
        {
            get => new RelayCommand(Model.ConfigSave, Model.CanConfigSave);
        }

        public RelayCommand CloseCommand
        {
            // Window.Close is bound when the property is read, so Window must already be set then.
            get => new RelayCommand(Window.Close);
        }


        public PelnoLorConfiguratorViewModel() : base()
        {
            base.Model = new PelnoLorConfiguratorModel();
        }
    }
}
