using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    internal sealed class NewCardViewModel : BaseViewModel
    {
        public NewCardViewModel(NewCardModel model)
        {
            base.Model = model;
        }

        public new NewCardModel Model => base.Model as NewCardModel;

        public RelayCommand IssueCommand => new RelayCommand(_ => Model.Issue(), _ => Model.Phone?.Length > 9 && Model.CardNumber?.Length == 10);
        public RelayCommand BackCommand => new RelayCommand(Model.GoToBackPopUp);
    }
}
