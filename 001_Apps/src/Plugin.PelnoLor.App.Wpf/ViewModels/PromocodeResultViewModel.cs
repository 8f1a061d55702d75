/*
 * One view model serves both the success and the error promocode windows, so it takes any
 * BaseModel.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    internal sealed class PromocodeResultViewModel : BaseViewModel
    {
        public PromocodeResultViewModel(BaseModel model)
        {
            base.Model = model;
        }

        /// <summary>
        /// Each command acts only for its own model type. On the other window the cast gives null
        /// and the press does nothing.
        /// </summary>
        public RelayCommand BackCommand => new RelayCommand(() => (Model as ErrorPromocodeModel)?.GoToBackPopUp());
        public RelayCommand OkCommand => new RelayCommand(() => (Model as SuccessfulPromocodModel)?.Continue());
    }
}
