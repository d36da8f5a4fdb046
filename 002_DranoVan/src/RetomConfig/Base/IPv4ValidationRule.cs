/*
 * Validates text as an IPv4 address. Null, non-string and empty values pass; otherwise the text,
 * ignoring surrounding whitespace, must be four dotted groups of one to three digits, each at most
 * 255.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace DranoVan.RetomConfig.Base
{
    /// <summary>
    /// Accepts an empty text or an IPv4 address written as four dotted numbers from 0 to 255.
    /// </summary>
    public class IPv4ValidationRule : ValidationRule
    {
        private static readonly Regex _address = new Regex(@"^\s*(\d{1,3})\.(\d{1,3})\.(\d{1,3})\.(\d{1,3})\s*$");

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
                return ValidationResult.ValidResult;
            var match = _address.Match(text);
            for (int i = 1; match.Success && i <= 4; i++)
                if (int.Parse(match.Groups[i].Value) > 255)
                    return new ValidationResult(false, text);
            return match.Success ? ValidationResult.ValidResult : new ValidationResult(false, text);
        }
    }
}
