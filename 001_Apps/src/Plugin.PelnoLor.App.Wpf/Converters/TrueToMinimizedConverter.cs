/*
 * ReactiveUI binding converter from bool to WindowState in which true minimizes the window and
 * false maximizes it; it never produces Normal.
 */
using ReactiveUI;
using Splat;
using System;
using System.Windows;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class TrueToMinimizedConverter : IBindingTypeConverter, IEnableLogger
    {
        public int GetAffinityForObjects(Type fromType, Type toType)
        {
            // Affinity is 100 for bool-to-WindowState and 0 for any other pair.
            if (fromType == typeof(bool) && toType == typeof(WindowState))
            {
                return 100;
            }

            return 0;
        }

        public bool TryConvert(object @from, Type toType, object conversionHint, out object result)
        {
            if (from is bool)
            {
                bool boolean = (bool)from;
                result = boolean ? WindowState.Minimized : WindowState.Maximized;
                return true;
            }
            else
            {
                // Input that is not a bool fails the conversion with Maximized as the out value.
                result = WindowState.Maximized;
            }

            return false;
        }
    }
}
