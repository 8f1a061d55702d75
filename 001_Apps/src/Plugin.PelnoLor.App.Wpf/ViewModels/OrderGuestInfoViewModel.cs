/*
 * Forwards the guest info window's four buttons to OrderGuestInfoModel, which handles all
 * navigation from here.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    internal sealed class OrderGuestInfoViewModel : BaseViewModel
    {
        public OrderGuestInfoViewModel(OrderGuestInfoModel model)
        {
            base.Model = model;
        }

        public new OrderGuestInfoModel Model => base.Model as OrderGuestInfoModel;

        public RelayCommand ProfileCommand => new RelayCommand(Model.GoToProfile);
        public RelayCommand PromocodeCommand => new RelayCommand(Model.GoToPromocode);
        /// <summary>
        /// Back uses the base model's GoToBackPopUp, which opens the action selector.
        /// </summary>
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
        public RelayCommand ToOrderCommand => new RelayCommand(Model.ToOrder);
    }
}
