/*
 * Returns a phone input mask string chosen by a culture name, which must match one of seven listed
 * names exactly and case-sensitively.
 */
using System;
using System.Windows.Data;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class PhoneMaskConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                        System.Globalization.CultureInfo culture)
        {
            // A non-string value becomes null through as, matches no case and, like any unlisted
            // name, falls through to the generic mask below.
            switch (value as string)
            {
                case "ru-RU":
                    return "+7999&&&&9999";
                case "cs-CZ":
                    return "+42\\0999&&&999";
                case "en-US":
                    return "+1999&&&&&999";
                case "hy-AM":
                    return "+374999&&&999";
                case "pl-PL":
                    return "+48999&&&&999";
                case "uk-UA":
                    return "+38\\0999&&&999";
                case "by-BY":
                    return "+375999&&&999";
            }

            return "+999999999999";
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter; a two-way binding throws
            // NotSupportedException when it writes back.
            throw new NotSupportedException();
        }
    }
}
