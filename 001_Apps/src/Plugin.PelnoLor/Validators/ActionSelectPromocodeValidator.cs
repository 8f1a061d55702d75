/*
 * Accepts an action promo code of 3 to 30 characters. Null is turned into an empty string and line
 * feeds are removed first, so "AB\nC" is checked as "ABC" and passes.
 */
using FluentValidation;

namespace Plugin.PelnoLor.App.Validators
{
    public class ActionSelectPromocodeValidator : AbstractValidator<string>
    {
        public ActionSelectPromocodeValidator()
        {
            RuleFor(item => item)
                .NotEmpty()
                .NotNull()
                .Length(3, 30);
        }

        /// <summary>
        /// This hides the base method, so the normalization runs only when the call goes through
        /// this type. A call through an AbstractValidator&lt;string&gt; or IValidator reference
        /// skips it.
        /// </summary>
        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("\n", "");
            return base.Validate(context);
        }
    }
}
