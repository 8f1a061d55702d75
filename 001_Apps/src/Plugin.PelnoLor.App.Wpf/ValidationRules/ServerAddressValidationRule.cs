/*
 * A WPF binding rule that accepts a string when UriBuilder can parse it as an address.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Plugin.PelnoLor.App.Helpers;

namespace Plugin.PelnoLor.App.Wpf.ValidationRules
{
    internal sealed class ServerAddressValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is string address)
            {
                try
                {
                    // The builder is discarded; only its parse success matters. UriBuilder assumes
                    // http when no scheme is given, so a bare host name also passes.
                    _ = new UriBuilder(address);
                    return new ValidationResult(true, null);
                }
                catch (UriFormatException)
                {
                    return new ValidationResult(false, CultureHelper.GetCultureString("string_incorrect_server_entered"));
                }
                catch (ArgumentNullException)
                {
                    return new ValidationResult(false, CultureHelper.GetCultureString("string_server_address_required"));
                }
            }

            // Null fails the string pattern and lands here with the generic not-correct message.
            return new ValidationResult(false, CultureHelper.GetCultureString("string_server_address_is_not_correct"));
        }
    }
}
