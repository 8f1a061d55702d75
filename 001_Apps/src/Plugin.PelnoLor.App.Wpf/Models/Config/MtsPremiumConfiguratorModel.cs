/*
 * Edits the premium-service token and location id of the plugin settings, each typed on the
 * on-screen keyboard and trimmed. Apply saves only when both values are non-blank, then shows
 * exactly one of the success or fail stages. When neither stage is set, the default stage shows.
 * ClearingInput empties both values and returns to the default stage.
 */
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Models.Config
{
    /// <summary>The MTS Premium settings of the point of sale, typed on the on-screen keyboard.</summary>
    public sealed class MtsPremiumConfiguratorModel : PluginSettingsModel
    {
        private readonly IViewManager _viewManager;
        private bool _successStage;
        private bool _failStage;

        public MtsPremiumConfiguratorModel(IViewManager viewManager)
        {
            _viewManager = viewManager;
        }

        public string AuthorizationToken
        {
            get => Config.MtsPremiumAuthorizationToken;
            set => Set(c => c.MtsPremiumAuthorizationToken = value?.Trim(), nameof(AuthorizationToken));
        }

        public string LocationId
        {
            get => Config.MtsPremiumLocationId;
            set => Set(c => c.MtsPremiumLocationId = value?.Trim(), nameof(LocationId));
        }

        public bool SuccessStage
        {
            get => _successStage;
            set => SetStage(ref _successStage, value, nameof(SuccessStage));
        }

        public bool FailStage
        {
            get => _failStage;
            set => SetStage(ref _failStage, value, nameof(FailStage));
        }

        public bool DefaultStage => !SuccessStage && !FailStage;

        private void SetStage(ref bool stage, bool value, string propertyName)
        {
            stage = value;
            OnPropertyChanged(propertyName);
            // DefaultStage is derived from both flags, so every change to either flag must
            // announce it too.
            OnPropertyChanged(nameof(DefaultStage));
        }

        /// <summary>
        /// A null from the keyboard keeps the current text.
        /// </summary>
        private string Input(string title, string text) => _viewManager.ShowKeyboard(title, text, 100) ?? text;

        public void ShowAuthorizationTokenKeyboard() => AuthorizationToken = Input("Токен авторизации МТС Premium", AuthorizationToken);

        public void ShowLocationIdKeyboard() => LocationId = Input("Идентификатор точки МТС Premium", LocationId);

        public void Apply()
        {
            var complete = !string.IsNullOrWhiteSpace(AuthorizationToken) && !string.IsNullOrWhiteSpace(LocationId);
            if (complete)
                Save();
            // Both flags are set on every Apply, so a failed Apply after a success switches the
            // stage instead of leaving both set.
            SuccessStage = complete;
            FailStage = !complete;
        }

        public void Cancel() => ViewModel?.CloseWindow();

        public void ClearingInput()
        {
            AuthorizationToken = null;
            LocationId = null;
            SuccessStage = FailStage = false;
        }
    }
}
