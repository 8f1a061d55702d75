/*
 * Counts the non-whitespace characters of a bound string; null or a non-string counts as zero, and
 * "a b " gives 2.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class StringtoLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return (value as string ?? string.Empty).Count(i => !char.IsWhiteSpace(i));
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Write-back always yields an empty string.
            return string.Empty;
        }
    }
}
