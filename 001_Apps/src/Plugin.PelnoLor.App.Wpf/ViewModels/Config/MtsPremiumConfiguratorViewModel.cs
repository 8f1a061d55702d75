/*
 * Binds the MTS Premium settings window, with a token, a location id and stage flags, to a
 * MtsPremiumConfiguratorModel. It passes on-screen keyboard, apply, cancel and clear requests
 * straight to the model.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models.Config;

namespace Plugin.PelnoLor.App.Wpf.ViewModels.Config
{
    public class MtsPremiumConfiguratorViewModel : BaseViewModel
    {
        /// <summary>
        /// This view model never creates its model, so Model must be assigned before any setter or
        /// command runs.
        /// </summary>
        public new MtsPremiumConfiguratorModel Model => base.Model as MtsPremiumConfiguratorModel;


        public string AuthorizationToken
        {
            get => Model?.AuthorizationToken;
            set => Model.AuthorizationToken = value;
        }

        public string LocationId
        {
            get => Model?.LocationId;
            set => Model.LocationId = value;
        }

        public bool SuccessStage
        {
            get => Model?.SuccessStage ?? false;
            set => Model.SuccessStage = value;
        }

        public bool FailStage
        {
            get => Model?.FailStage ?? false;
            set => Model.FailStage = value;
        }

        /// <summary>
        /// With no model the window counts as being in its default stage, while the success and
        /// fail flags read false.
        /// </summary>
        public bool DefaultStage => Model?.DefaultStage ?? true;


        public RelayCommand ShowAuthorizationTokenKeyboardCommand
        {
            // Each command getter builds a new RelayCommand that calls the model when executed.
            get => new RelayCommand(_ => Model.ShowAuthorizationTokenKeyboard());
        }

        public RelayCommand ShowLocationIdKeyboardCommand
        {
            get => new RelayCommand(_ => Model.ShowLocationIdKeyboard());
        }

        public RelayCommand ApplyCommand
        {
            get => new RelayCommand(_ => Model.Apply());
        }

        public RelayCommand CancelCommand
        {
            get => new RelayCommand(_ => Model.Cancel());
        }

        public RelayCommand ClearingInputCommand
        {
            get => new RelayCommand(_ => Model.ClearingInput());
        }

    }
}
