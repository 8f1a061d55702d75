/*
 * A WPF binding rule that accepts only a string with at least one non-whitespace character.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Plugin.PelnoLor.App.Helpers;

namespace Plugin.PelnoLor.App.Wpf.ValidationRules
{
    internal sealed class NotNullStringValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value is string s)
            {
                if (String.IsNullOrWhiteSpace(s))
                    return new ValidationResult(false, CultureHelper.GetCultureString("string_value_cannot_be_empty"));

                return new ValidationResult(true, null);
            }

            // Null fails the string pattern too, so a null value gets the must-be-string message,
            // not the empty-value one.
            return new ValidationResult(false, CultureHelper.GetCultureString("string_value_must_be_string"));
        }
    }
}
