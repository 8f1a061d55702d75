using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Awesome.Iiko.ViewSession.Models;
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// The plugin's windows, one at a time, on a window thread of their own. Showing a window while the session has none
    /// starts the session and waits until its last window is closed; showing one while it has a window replaces that
    /// window on the window's own thread, before the window is closed, and the session goes on.
    /// WPF types stay inside <see cref="Show"/>: where WPF can't run, a window fails to open and is logged.
    /// </summary>
    public class ViewSession
    {
        private IView _currentView;

        public IView CurrentView => _currentView;

        public void ShowView(Func<IView> generator)
        {
            try
            {
                var current = _currentView;
                if (current != null)
                {
                    current.Dispatcher.Invoke(() => Replace(generator));
                    return;
                }

                using var ended = new ManualResetEventSlim();
                var thread = new Thread(() => Run(generator, ended)) { IsBackground = true, Name = "view-session" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ended.Wait();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The window could not be shown: {ErrorMessage}", ex.Message);
            }
        }

        /// <summary>Closes the window of the session, which ends it.</summary>
        public void Close()
        {
            var view = _currentView;
            try
            {
                view?.Dispatcher.Invoke(view.Close);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The window could not be closed: {ErrorMessage}", ex.Message);
            }
        }

        private void Run(Func<IView> generator, ManualResetEventSlim ended)
        {
            try
            {
                Replace(generator);
                RunWindowThread();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The window could not be shown: {ErrorMessage}", ex.Message);
            }
            finally
            {
                if (_currentView?.Dispatcher.CheckAccess() == true)
                    _currentView = null;
                ended.Set();
            }
        }

        private void Replace(Func<IView> generator)
        {
            var previous = _currentView;
            var view = generator();
            _currentView = view;
            previous?.Close();
            Show(view);
        }

        private static void RunWindowThread() => Dispatcher.Run();

        private void Show(IView view)
        {
            var window = (Window)view;
            window.Closed += (_, __) =>
            {
                if (!ReferenceEquals(_currentView, view))
                    return;
                _currentView = null;
                window.Dispatcher.InvokeShutdown();
            };
            window.Show();
        }
    }
}
