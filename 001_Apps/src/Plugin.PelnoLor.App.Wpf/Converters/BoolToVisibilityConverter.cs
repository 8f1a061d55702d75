/*
 * Maps a bool to Visible or Collapsed and back, with Not inverting both directions through an
 * exclusive-or.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public bool Not { get; set; }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                bool boolValue = (bool)value;
                // boolValue ^ Not is true only when the two differ, so true gives Visible with Not
                // off and Collapsed with Not on.
                return boolValue ^ Not ? Visibility.Visible : Visibility.Collapsed;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                Visibility visibilityValue = (Visibility)value;
                // Hidden and Collapsed both read back as false when Not is off.
                return visibilityValue == Visibility.Visible ^ Not;
            }

            return DependencyProperty.UnsetValue;
        }
    }
}
