/*
 * Converts between Visibility and bool in either direction. By default Convert goes from
 * Visibility to bool and ConvertBack goes from bool to Visibility; Inverted swaps the two
 * directions, and Not flips the bool side in both helpers.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class VisibilityToBoolConverter : IValueConverter
    {
        public bool Inverted { get; set; }
        public bool Not { get; set; }

        private object VisibilityToBool(object value)
        {
            if (value is Visibility)
            {
                Visibility visibilityValue = (Visibility)value;
                // Equality binds tighter than ^, so this is (value == Visible) XOR Not; Hidden and
                // Collapsed both give false unless Not is set.
                return visibilityValue == Visibility.Visible ^ Not;
            }

            return DependencyProperty.UnsetValue;
        }

        private object BoolToVisibility(object value)
        {
            if (value is bool)
            {
                bool boolValue = (bool)value;
                // This direction only produces Visible or Collapsed, never Hidden; for example,
                // false with Not set gives Visible.
                return boolValue ^ Not ? Visibility.Visible : Visibility.Collapsed;
            }

            return DependencyProperty.UnsetValue;
        }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (!Inverted)
            {
                return VisibilityToBool(value);
            }
            else
            {
                return BoolToVisibility(value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (!Inverted)
            {
                return BoolToVisibility(value);
            }
            else
            {
                return VisibilityToBool(value);
            }
        }
    }
}
