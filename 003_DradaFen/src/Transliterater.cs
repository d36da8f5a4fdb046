/*
 * Each character is lowered, looked up in a table of lowercase Cyrillic letters and replaced by
 * its Latin spelling, with the original case carried over to the first Latin letter only.
 */
using System.Collections.Generic;
using System.Text;

namespace DradaFen
{
    /// <summary>
    /// Writes Cyrillic letters in Latin, so that names can be used as identifiers. Any other
    /// character is kept as it is.
    /// </summary>
    public static class Transliterater
    {
        private static readonly Dictionary<char, string> _latin = new Dictionary<char, string>
        {
            { 'а', "a" }, { 'б', "b" }, { 'в', "v" }, { 'г', "g" }, { 'д', "d" }, { 'е', "e" },
            { 'ё', "yo" }, { 'ж', "zh" }, { 'з', "z" }, { 'и', "i" }, { 'й', "y" }, { 'к', "k" },
            { 'л', "l" }, { 'м', "m" }, { 'н', "n" }, { 'о', "o" }, { 'п', "p" }, { 'р', "r" },
            { 'с', "s" }, { 'т', "t" }, { 'у', "u" }, { 'ф', "f" }, { 'х', "kh" }, { 'ц', "ts" },
            { 'ч', "ch" }, { 'ш', "sh" }, { 'щ', "shch" }, { 'ъ', "" }, { 'ы', "y" }, { 'ь', "" },
            { 'э', "e" }, { 'ю', "yu" }, { 'я', "ya" }, { 'і', "i" }, { 'ї', "yi" }, { 'є', "ye" }
        };

        public static string ConvertToLatin(string text)
        {
            // The input length is only the starting capacity: one letter can become up to four, as
            // 'щ' gives "shch".
            var result = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                var lower = char.ToLowerInvariant(c);
                // Example: 'Щ' lowers to 'щ', maps to "shch" and is written "Shch"; 'ъ' and 'ь'
                // map to an empty string, so they vanish in either case.
                if (!_latin.TryGetValue(lower, out var latin))
                    result.Append(c);
                else if (c == lower || latin.Length == 0)
                    result.Append(latin);
                else
                    result.Append(char.ToUpperInvariant(latin[0])).Append(latin, 1, latin.Length - 1);
            }
            return result.ToString();
        }
    }
}
