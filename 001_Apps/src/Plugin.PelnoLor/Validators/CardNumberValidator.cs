/*
 * Accepts a card number of exactly 10 characters of any kind. Null becomes empty and fails, and
 * line feeds are not stripped here.
 */
using FluentValidation;

namespace Plugin.PelnoLor.App.Validators
{
    public class CardNumberValidator : AbstractValidator<string>
    {
        public CardNumberValidator()
        {
            RuleFor(item => item)
                .NotEmpty()
                .NotNull()
                .Length(10);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            return base.Validate(context);
        }
    }
}
