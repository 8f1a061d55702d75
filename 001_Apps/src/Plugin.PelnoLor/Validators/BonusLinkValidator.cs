/*
 * Checks that a bonus link is non-empty, contains a fixed host name (case-insensitive) and
 * contains a GUID-shaped token somewhere. Null becomes empty and line feeds are removed before the
 * checks.
 */
using System.Text.RegularExpressions;
using FluentValidation;

namespace Plugin.PelnoLor.App.Validators
{
    public class BonusLinkValidator : AbstractValidator<string>
    {
        public BonusLinkValidator()
        {
            RuleFor(item => item)
                .NotEmpty()
                .NotNull()
                .Must(BeAValidHost)
                .Must(BeAValidGuid);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("\n", "");
            return base.Validate(context);
        }


        private bool BeAValidHost(string link)
        {
            return link.ToLower().Contains("premium.mts.ru".ToLower());
        }

        private bool BeAValidGuid(string link)
        {
            // The pattern is unanchored, and each of the 8-4-4-4-12 groups may hold any lowercase
            // letter a-z, not only hex digits.
            return Regex.IsMatch(link.ToLower(), @"([a-z0-9]{8}-([a-z0-9]{4}-){3}[a-z0-9]{12})");
        }
    }
}
