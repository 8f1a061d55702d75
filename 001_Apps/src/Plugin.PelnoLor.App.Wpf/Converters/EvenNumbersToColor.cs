/*
 * Picks one of two light grey brushes from an integer by its parity, building a new brush on every
 * call.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class EvenNumbersToColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int; null or any other type makes this cast throw.
            bool isEvenNumber = ((int)value) % 2 == 0;

            SolidColorBrush oddBrush = new SolidColorBrush(Color.FromRgb(237, 237, 237));
            SolidColorBrush evenBrush = new SolidColorBrush(Color.FromRgb(254, 254, 254));

            // Odd values get the 254 grey held in evenBrush and even values the 237 grey held in
            // oddBrush, so 3 gives RGB(254,254,254).
            if (!isEvenNumber)
            {
                return evenBrush;
            }

            return oddBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
