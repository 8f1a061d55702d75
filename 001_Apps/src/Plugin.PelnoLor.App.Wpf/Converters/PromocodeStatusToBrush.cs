/*
 * Turns a PromocodeHelper.PromocodeStatus into a SolidColorBrush parsed from a fixed ARGB hex
 * string, with one color for each listed status and the Default color as fallback.
 */
using Plugin.PelnoLor.App.Helpers;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class PromocodeStatusToBrush : IValueConverter
    {
        /// <summary>
        /// Colors are written as #AARRGGBB, so the leading FF makes each one fully opaque.
        /// </summary>
        private const string PromocodeAppliedColor = "#FF89D782";
        private const string PromocodeDisabledColor = "#FFB3B3B3";
        private const string PromocodeNotAvailableColor = "#FFEDE990";
        private const string PromocodeNotFoundColor = "#FFD78282";
        private const string PromocodeDefaultColor = "#FFFFFFFF";

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed PromocodeStatus or its underlying integer type; null
            // or an unrelated type throws here instead of reaching the fallback.
            switch ((PromocodeHelper.PromocodeStatus)value)
            {
                case PromocodeHelper.PromocodeStatus.Applied:
                    // Each call creates a new BrushConverter and a new brush, so no two bindings
                    // ever share a returned brush.
                    return (SolidColorBrush)new BrushConverter().ConvertFromString(PromocodeAppliedColor);
                case PromocodeHelper.PromocodeStatus.Disabled:
                    return (SolidColorBrush)new BrushConverter().ConvertFromString(PromocodeDisabledColor);
                case PromocodeHelper.PromocodeStatus.NotFound:
                    return (SolidColorBrush)new BrushConverter().ConvertFromString(PromocodeNotFoundColor);
                case PromocodeHelper.PromocodeStatus.NotAvailable:
                    return (SolidColorBrush)new BrushConverter().ConvertFromString(PromocodeNotAvailableColor);
                case PromocodeHelper.PromocodeStatus.Default:
                    return (SolidColorBrush)new BrushConverter().ConvertFromString(PromocodeDefaultColor);
            }

            // A numeric value outside the listed members still casts to the enum and ends up here,
            // with the same color as Default.
            return (SolidColorBrush)new BrushConverter().ConvertFromString(PromocodeDefaultColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
