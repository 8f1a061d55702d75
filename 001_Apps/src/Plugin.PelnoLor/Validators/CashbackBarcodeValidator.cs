/*
 * Accepts a cashback barcode only if it contains both '@' and '&'. After every '@' is removed, the
 * text before the first '&' must parse as a GUID.
 */
using System;
using FluentValidation;

namespace Plugin.PelnoLor.App.Validators
{
    public class CashbackBarcodeValidator : AbstractValidator<string>
    {
        public CashbackBarcodeValidator()
        {
            RuleFor(item => item)
                .NotEmpty()
                .NotNull()
                .Must(ContainsGuid);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("\n", "");
            return base.Validate(context);
        }

        private bool ContainsGuid(string barcode)
        {
            if (barcode.Contains("@") && barcode.Contains("&"))
            {
                barcode = barcode.Replace("@", "");
                // For example, "@<guid>&123" becomes "<guid>&123", and only its first part,
                // "<guid>", is parsed.
                return Guid.TryParse(barcode.Split('&')[0], out Guid guid);
            }

            return false;
        }
    }
}
