/*
 * Validates a phone number after every '+' is removed. The result must have 11 or 12 characters
 * and a leading prefix that PhoneCountryCodeValidator accepts.
 */
using FluentValidation;
using FluentValidation.Results;

namespace Plugin.PelnoLor.App.Validators
{
    public class PhoneValidator : AbstractValidator<string>
    {
        public PhoneValidator()
        {
            RuleFor(item => item)
                .NotEmpty()
                .NotNull()
                .Length(11, 12)
                .Must(CheckRealCountryCode);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            // For example, "+79991234567" becomes "79991234567", which has 11 characters.
            context = context.Replace("+", string.Empty);
            return base.Validate(context);
        }

        private bool CheckRealCountryCode(string value)
        {
            // Prefixes are tried longest first, from four characters down to one, and the first
            // accepted prefix returns true. Values of four characters or fewer return false
            // without any prefix check.
            if (value.Length > 4)
            {
                var countryCodeValidator = new PhoneCountryCodeValidator();

                if (countryCodeValidator.Validate(value.Substring(0, 4)).IsValid)
                    return true;

                if (countryCodeValidator.Validate(value.Substring(0, 3)).IsValid)
                    return true;

                if (countryCodeValidator.Validate(value.Substring(0, 2)).IsValid)
                    return true;

                if (countryCodeValidator.Validate(value.Substring(0, 1)).IsValid)
                    return true;
            }

            return false;
        }
    }
}
