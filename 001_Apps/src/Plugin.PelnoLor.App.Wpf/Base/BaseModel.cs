using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Serilog;

namespace Plugin.PelnoLor.App.Wpf.Base
{
    /// <summary>
    /// What a window does: its data and operations, with the loading message shown while an operation runs.
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged, IDisposable
    {
        private string _loadingMessage;
        private bool _isLoading;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseViewModel ViewModel { get; internal set; }

        public string LoadingMessage => _loadingMessage;

        public bool IsLoading => _isLoading;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            ViewModel?.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Runs the operation away from the window, which shows that it is loading meanwhile and asks its commands again
        /// when it ends.
        /// </summary>
        protected void RunLoadingOperation(Action operation)
        {
            SetLoading(true);
            Task.Run(() =>
            {
                try
                {
                    operation();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Window operation failed: {ErrorMessage}", ex.Message);
                }
                finally
                {
                    ClearLoadingMessage();
                    SetLoading(false);
                    ViewModel?.RequeryCommands();
                }
            });
        }

        protected void SetLoadingMessage(string message)
        {
            _loadingMessage = message;
            OnPropertyChanged(nameof(LoadingMessage));
        }

        protected void ClearLoadingMessage() => SetLoadingMessage(null);

        private void SetLoading(bool isLoading)
        {
            _isLoading = isLoading;
            OnPropertyChanged(nameof(IsLoading));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
