/*
 * Turns an AccessStatus binding value into one of three localized strings for display; ConvertBack
 * never converts and always returns DependencyProperty.UnsetValue.
 */
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Wpf.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace Plugin.PelnoLor.App.Wpf.Converters
{
    public class AccessStatusToStringConverter : IValueConverter
    {
        /// <summary>
        /// The three strings are looked up once per converter instance, when it is created, and
        /// every Convert call reuses them.
        /// </summary>
        private readonly string SuccessResultValue = CultureHelper.GetCultureString("string_successfully");
        private readonly string NoneResultValue = CultureHelper.GetCultureString("string_not_verified");
        private readonly string FailResultValue = CultureHelper.GetCultureString("string_error");

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value is null)
            {
                return NoneResultValue;
            }

            if (value is AccessStatus)
            {
                switch ((AccessStatus)value)
                {
                    case AccessStatus.Success: return SuccessResultValue;
                    case AccessStatus.Fail: return FailResultValue;
                }
            }

            // A value of another type, and any AccessStatus member other than Success or Fail,
            // gets the same not-verified text as null.
            return NoneResultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
