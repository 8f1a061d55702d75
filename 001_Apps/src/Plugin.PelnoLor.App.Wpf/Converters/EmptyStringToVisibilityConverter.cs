/*
 * Makes an element visible when a bound string is empty or only whitespace, and collapses it
 * otherwise; Not swaps the two cases.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class EmptyStringToVisibilityConverter : IValueConverter
    {
        public bool Not { get; set; }

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Null fails this type test, so a null value yields UnsetValue rather than Visible.
            if (value is string)
            {
                string stringValue = (string)value;
                return string.IsNullOrWhiteSpace(stringValue) ^ Not ? Visibility.Visible : Visibility.Collapsed;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
