/*
 * View model for the promocode window. Apply is enabled once a code has been typed, and Back goes
 * to whichever window opened this one.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    internal sealed class UsePromocodeViewModel : BaseViewModel
    {
        public UsePromocodeViewModel(UsePromocodeModel model)
        {
            base.Model = model;
        }

        public new UsePromocodeModel Model => base.Model as UsePromocodeModel;

        /// <summary>
        /// A blank or whitespace-only code keeps Apply disabled.
        /// </summary>
        public RelayCommand ApplyCommand => new RelayCommand(_ => Model.Apply(), _ => !string.IsNullOrWhiteSpace(Model.Promocode));
        public RelayCommand BackCommand => new RelayCommand(Model.Back);
    }
}
