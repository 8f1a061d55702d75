using System.Windows;
using Resto.Front.Api.UI;

namespace Plugin.PelnoLor.App.Helpers
{
    public static class KeyboardHelper
    {
        /// <summary>The on-screen keyboard of iikoFront over the window, which is hidden meanwhile; null when cancelled.</summary>
        public static string ShowKeyboard(IViewManager viewManager, Window owner, string title, string text, int maxLength)
        {
            owner.Dispatcher.Invoke(owner.Hide);
            try
            {
                return viewManager.ShowKeyboard(title, text, maxLength);
            }
            finally
            {
                owner.Dispatcher.Invoke(owner.Show);
            }
        }
    }
}
