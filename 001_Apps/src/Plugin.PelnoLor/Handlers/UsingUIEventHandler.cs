/*
 * Logs cashier clicks on named WPF buttons. The constructor registers one class-level
 * PreviewMouseDown handler for all UIElement instances, and that handler logs the button's
 * DataContext type name, its Name and its Content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Serilog;

namespace Plugin.PelnoLor.App.Handlers
{
    public class UsingUIEventHandler : IDisposable
    {
        public UsingUIEventHandler()
        {
            RegisterGlobalEventHandlers();
        }
        
        /// <summary>
        /// RegisterClassHandler applies to every UIElement instance. The final true argument also
        /// delivers events that were already marked handled.
        /// </summary>
        private void RegisterGlobalEventHandlers()
        {
            // Mouse button down
            EventManager.RegisterClassHandler(
                typeof(UIElement),
                UIElement.PreviewMouseDownEvent, 
                new MouseButtonEventHandler(GlobalMouseDownHandler),
                true);
        }

        
        private void GlobalMouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            // A tunnelling event reaches this handler for each element on its route. Only Button
            // senders with a non-blank Name are logged; every other sender returns immediately.
            if (sender is not Button btn) { return; }
            
            if (!string.IsNullOrWhiteSpace(btn.Name))
            {
                Log.Information("[{Handler}:{Event}] Кассир нажал [{view}:{Name}] со значением [{Content}]",
                    nameof(UsingUIEventHandler),
                    nameof(UIElement.PreviewMouseDownEvent),
                    btn.DataContext?.GetType().Name, btn.Name, btn.Content);
                }
        }
        
        /// <summary>
        /// Logs the key and sender type on every call, then logs again when the sender is a named
        /// button.
        /// </summary>
        private void GlobalKeyDownHandler(object sender, KeyEventArgs e)
        {
            var eventName = nameof(UIElement.PreviewKeyDownEvent);
            
            Log.Information($"[Event:{eventName}]: {e.Key} on {sender.GetType().Name}");
            
            if (sender is not Button btn) { return; }
            
            if (!string.IsNullOrWhiteSpace(btn.Name))
            {
                Log.Information($"KeyDown: {e.Key} on {btn.GetType().Name} ({btn.Name})");
            }
        }

        public void Dispose()
        {
        }
    }
}
