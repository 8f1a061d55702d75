using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api;

namespace Plugin.PelnoLor.App.Helpers
{
    /// <summary>
    /// Phone codes of the countries whose guests the plugin takes, and the culture of each.
    /// </summary>
    public static class PhoneHelper
    {
        /// <summary>The countries, each with its phone code and the culture whose phone mask the windows show.</summary>
        private static readonly (string Country, string Code, string CultureKey)[] Countries =
        {
            ("RU", "7", "ru-RU"),
            ("KZ", "7", "ru-RU"),
            ("BY", "375", "by-BY"),
            ("UA", "380", "uk-UA"),
            ("AM", "374", "hy-AM"),
            ("PL", "48", "pl-PL"),
            ("CZ", "420", "cs-CZ"),
            ("US", "1", "en-US")
        };

        /// <summary>The phone codes, without the plus.</summary>
        public static IReadOnlyCollection<string> RealCodes { get; } = Countries.Select(country => country.Code).Distinct().ToList();

        /// <summary>The phone code of the country (by its ISO code, "RU" where it is not known), with the plus.</summary>
        public static string GetPhoneCode(IOperationService operationService, string country) =>
            "+" + (Countries.FirstOrDefault(c => c.Country == country?.ToUpperInvariant()).Code ?? Countries[0].Code);

        /// <summary>The culture of the country that the phone number's code belongs to.</summary>
        public static string GetCultureKeyFromPhone(string phone)
        {
            var digits = (phone ?? string.Empty).Replace("+", string.Empty);
            return Countries.Where(c => digits.StartsWith(c.Code)).OrderByDescending(c => c.Code.Length)
                .Select(c => c.CultureKey).FirstOrDefault() ?? Countries[0].CultureKey;
        }
    }
}
