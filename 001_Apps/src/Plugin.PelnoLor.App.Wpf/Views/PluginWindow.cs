using System;
using System.Windows;
using Awesome.Iiko.ViewSession.Models;
using Plugin.PelnoLor.App.Wpf.Base;
using Plugin.PelnoLor.App.Wpf.Helpers;
using Plugin.PelnoLor.App.Wpf.Interfaces;

namespace Plugin.PelnoLor.App.Wpf.Views
{
    /// <summary>
    /// A window of the plugin: shown by the view session, bound to its view model, taking scans where the view model does
    /// from the moment it is shown. The model of a window that another one replaced is left undisposed: the operation that
    /// replaced it may still be running.
    /// </summary>
    public class PluginWindow : Window, IView
    {
        private WindowBarcodeScanner _scanner;

        IViewDispatcher IView.Dispatcher => new WindowDispatcher(this);

        private sealed class WindowDispatcher : IViewDispatcher
        {
            private readonly Window _window;

            public WindowDispatcher(Window window) => _window = window;

            public bool CheckAccess() => _window.Dispatcher.CheckAccess();

            public void Invoke(Action action) => _window.Dispatcher.Invoke(action);
        }

        protected void Bind(BaseViewModel viewModel)
        {
            viewModel.Window = this;
            DataContext = viewModel;
            if (viewModel is IBarcodeScannedHandler handler)
                SourceInitialized += (_, __) => _scanner = new WindowBarcodeScanner(this, handler.OnBarcodeScanned);
            Closed += (_, __) =>
            {
                _scanner?.Dispose();
                if (ReferenceEquals(PluginContext.ViewSession.CurrentView, this))
                    viewModel.Model?.Dispose();
            };
        }
    }
}
