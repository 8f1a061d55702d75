/*
 * Recognizes quick check-in input by one of three fixed prefixes at its start. Null becomes empty
 * and line feeds are removed first, and the rest of the string is not inspected.
 */
using FluentValidation;

namespace Plugin.PelnoLor.App.Validators
{
    internal class QuickCheckinValidator : AbstractValidator<string>
    {
        public QuickCheckinValidator()
        {
            RuleFor(item => item)
                .NotEmpty()
                .NotNull()
                .Must(BeAValidQuickCheckinJson);
        }

        public new FluentValidation.Results.ValidationResult Validate(string context)
        {
            context = context ?? string.Empty;
            context = context.Replace("\n", "");
            return base.Validate(context);
        }

        private bool BeAValidQuickCheckinJson(string json)
        {
            // StartsWith with a string argument compares using the current culture.
            return json.StartsWith("s_p:") || json.StartsWith("s-p:") || json.StartsWith("ы_зЖ");
        }
    }
}
