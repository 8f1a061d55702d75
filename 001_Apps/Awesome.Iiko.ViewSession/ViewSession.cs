using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Awesome.Iiko.ViewSession.Models;
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// The plugin's windows, one at a time, on a window thread of their own. Showing a window from outside the session
    /// waits until the session's last window is closed; showing one from a window of the session replaces that window.
    /// WPF types stay inside <see cref="Show"/>: where WPF can't run, a window fails to open and is logged.
    /// </summary>
    public class ViewSession
    {
        private readonly ManualResetEventSlim _ended = new ManualResetEventSlim(true);
        private IView _currentView;

        public IView CurrentView => _currentView;

        public void ShowView(Func<IView> generator)
        {
            try
            {
                if (_currentView?.Dispatcher.CheckAccess() == true)
                {
                    Replace(generator);
                    return;
                }

                Close();
                _ended.Reset();
                var thread = new Thread(() => Run(generator)) { IsBackground = true, Name = "view-session" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                _ended.Wait();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "The window could not be shown: {ErrorMessage}", ex.Message);
                _ended.Set();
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

        private void Run(Func<IView> generator)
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
                _currentView = null;
                _ended.Set();
            }
        }

        private void Replace(Func<IView> generator)
        {
            var previous = _currentView;
            var view = generator();
            _currentView = view;
            Show(view);
            previous?.Close();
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
