/*
 * Collapses an element when the bound value is null and shows it for any other value, including an
 * empty string or zero; Not swaps the two results.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class NullToVisibilityConverter : IValueConverter
    {
        public bool Not { get; set; }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is null)
            {
                return Not ? Visibility.Visible : Visibility.Collapsed;
            }

            return Not ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Write-back does not rebuild a value and returns UnsetValue.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
