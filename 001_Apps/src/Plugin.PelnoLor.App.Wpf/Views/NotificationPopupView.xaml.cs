/*
 * A plain notification window that shows one text and has only a close button.
 */
using System;
using Plugin.PelnoLor.App.Wpf.Models;
using Plugin.PelnoLor.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    public partial class NotificationPopupView : PluginWindow
    {
        private NotificationPopupView(NotificationPopupViewModel viewModel)
        {
            InitializeComponent();
            Bind(viewModel);
        }

        /// <summary>
        /// This needs only the text, with no order or services, so it can be shown from anywhere.
        /// </summary>
        internal static NotificationPopupView Generator(string notificationText) =>
            new NotificationPopupView(new NotificationPopupViewModel(new NotificationPopupModel(notificationText)));
    }
}
