/*
 * Closes the notification window on command; nothing else is exposed beyond the model.
 */
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Models;

namespace Plugin.PelnoLor.App.Wpf.ViewModels
{
    internal sealed class NotificationPopupViewModel : BaseViewModel
    {
        public NotificationPopupViewModel(NotificationPopupModel model)
        {
            base.Model = model;
        }

        /// <summary>
        /// The window is closed directly, without a model call; PluginWindow.Bind sets Window
        /// before the window is shown.
        /// </summary>
        public RelayCommand CloseCommand => new RelayCommand(() => Window.Close());
    }
}
