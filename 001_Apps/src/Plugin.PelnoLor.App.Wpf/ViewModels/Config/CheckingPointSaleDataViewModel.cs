/*
 * Exposes the checking-point address and apply and cancel actions of CheckingPointSaleDataModel to
 * binding.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models.Config;

namespace Plugin.PelnoLor.App.Wpf.ViewModels.Config
{
    public class CheckingPointSaleDataViewModel : BaseViewModel
    {
        public new CheckingPointSaleDataModel Model => base.Model as CheckingPointSaleDataModel;


        public string Address
        {
            // Reading is null-safe, but writing or running a command needs Model to be set.
            get => Model?.Address;
            set => Model.Address = value;
        }


        /// <summary>
        /// A new RelayCommand is built on each read of the property.
        /// </summary>
        public RelayCommand ApplyCommand
        {
            get => new RelayCommand(_ => Model.Apply());
        }

        public RelayCommand CancelCommand
        {
            get => new RelayCommand(_ => Model.Cancel());
        }

    }
}
