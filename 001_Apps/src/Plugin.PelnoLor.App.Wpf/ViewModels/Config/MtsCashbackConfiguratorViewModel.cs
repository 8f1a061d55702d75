/*
 * Binds the MTS cashback switch and the Apply and Cancel buttons to a model that this view model
 * creates itself, so each window opened gets a new model.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models.Config;

namespace Plugin.PelnoLor.App.Wpf.ViewModels.Config
{
    public class MtsCashbackConfiguratorViewModel : BaseViewModel
    {
        public MtsCashbackConfiguratorViewModel()
        {
            base.Model = new MtsCashbackConfiguratorModel();
        }

        /// <summary>
        /// This casts the base Model and yields null if Model has been replaced by a model of
        /// another type.
        /// </summary>
        public new MtsCashbackConfiguratorModel Model => base.Model as MtsCashbackConfiguratorModel;

        public bool EnabledMtsCashback
        {
            get => Model.EnabledMtsCashback;
            // The value passes straight to the model, which handles storing it.
            set => Model.EnabledMtsCashback = value;
        }

        public RelayCommand ApplyCommand => new RelayCommand(Model.Apply);

        public RelayCommand CancelCommand => new RelayCommand(Model.Cancel);
    }
}
