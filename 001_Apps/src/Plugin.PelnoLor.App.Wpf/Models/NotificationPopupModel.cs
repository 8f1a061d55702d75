/*
 * Holds the text shown in a notification pop-up and raises change notification for binding.
 */
using Plugin.PelnoLor.App.Wpf.Base;

namespace Plugin.PelnoLor.App.Wpf.Models
{
    public class NotificationPopupModel : BaseModel
    {
        private string _notificationText = null;
        public string NotificationText
        {
            get { return _notificationText; }
            set
            {
                // Notification fires only on a real change. The constructor goes through the
                // setter, so a non-null initial text raises it once.
                if (_notificationText != value)
                {
                    _notificationText = value;
                    OnPropertyChanged("NotificationText");
                }
            }
        }

        public NotificationPopupModel()
        {
        }

        public NotificationPopupModel(string notificationText)
        {
            NotificationText = notificationText;
        }
    }
}
