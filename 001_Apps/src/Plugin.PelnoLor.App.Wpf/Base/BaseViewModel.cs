using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Plugin.PelnoLor.App.Wpf.Base
{
    /// <summary>
    /// What a window binds: its model, and the commands over it.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private BaseModel _model;
        private object _window;
        private string _cultureKey = "ru-RU";

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseModel Model
        {
            get => _model;
            protected internal set
            {
                _model = value;
                if (value != null)
                    value.ViewModel = this;
            }
        }

        /// <summary>The window; kept untyped so that a model and its view model can be made where WPF can't run.</summary>
        public Window Window
        {
            get => (Window)_window;
            set => _window = value;
        }

        public void CloseWindow()
        {
            var window = Window;
            window?.Dispatcher.Invoke(window.Close);
        }

        /// <summary>Has WPF ask the window's commands again whether they can run.</summary>
        public void RequeryCommands() => Window?.Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);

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
