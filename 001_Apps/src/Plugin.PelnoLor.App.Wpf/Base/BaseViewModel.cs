using System.ComponentModel;
using System.Windows;

namespace Plugin.PelnoLor.App.Wpf.Base
{
    /// <summary>
    /// What a window binds: its model, and the commands over it.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private BaseModel _model;
        private string _cultureKey = "ru-RU";

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseModel Model
        {
            get => _model;
            protected set
            {
                _model = value;
                if (value != null)
                    value.ViewModel = this;
            }
        }

        public Window Window { get; set; }

        /// <summary>The culture of the window's guest, which picks the mask of the phone.</summary>
        public string CultureKey
        {
            get => _cultureKey;
            set
            {
                _cultureKey = value;
                RaisePropertyChanged(nameof(CultureKey));
            }
        }

        public void RaisePropertyChanged(string propertyName) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
