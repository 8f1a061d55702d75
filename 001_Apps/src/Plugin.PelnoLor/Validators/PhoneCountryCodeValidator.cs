/*
 * Removes every '+' and then validates the rest. This class declares no rules, so base validation
 * reports any such string as valid.
 */
using FluentValidation;

namespace Plugin.PelnoLor.App.Validators
{
    public class PhoneCountryCodeValidator : AbstractValidator<string>
    {
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("+", string.Empty);
            return base.Validate(context);
        }
    }
}
