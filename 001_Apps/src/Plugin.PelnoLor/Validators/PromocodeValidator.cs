/*
 * Accepts a promo code of 3 to 30 characters after null becomes empty and line feeds are removed.
 * It passes only when PromocodeHelper reports it as Applied for the phone given at construction.
 */
using FluentValidation;
using FluentValidation.Results;
using Plugin.PelnoLor.App.Helpers;

namespace Plugin.PelnoLor.App.Validators
{
    public class PromocodeValidator : AbstractValidator<string>
    {
        private readonly string _phone;

        public PromocodeValidator(string phone = null)
        {
            // The phone may stay null; it is passed unchanged to every promo code check.
            _phone = phone;
            RuleFor(item => item)
                .NotEmpty()
                .NotNull()
                .Length(3, 30)
                .Must(BeAValidPromocode);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("\n", "");
            return base.Validate(context);
        }

        private bool BeAValidPromocode(string promocode)
        {
            return PromocodeHelper.CheckPromocode(promocode, _phone) == PromocodeHelper.PromocodeStatus.Applied;
        }
    }
}
