/*
 * Keeps log messages as LocalizationString values. Each one maps the culture "ru-RU" to its
 * Russian text and falls back to an invariant text for any other culture. GetValue takes the
 * culture from its argument, or from LocalizationClassBase.Language when the argument is null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CalvaZa.Tools;
using CalvaZa.Tools.Linq;

namespace CalvaZa.Resources
{
    public static class CalvaZaLogLocalization
    {
        public static class Pool
        {
            public static readonly LocalizationString
                Empty_element_with_version = LocalizationString.Create("Empty element with version.", "Пустой элемент с версией."),
                Unsupported_server_version = LocalizationString.Create("Unsupported server version: '{0}'. Expected: '{1}'.", "Не поддерживаемая версия сервера: '{0}'. Ожидалась: '{1}'."),
                Channel_broken = LocalizationString.Create("Channel broken.", "Канал нарушен.");
        }
    }

    public sealed class LocalizationString : ReadOnlyDictionary<string, string>
    {
        private readonly string _Invariant;

        /// <summary>
        /// A missing Russian text is replaced by the invariant one, so the dictionary holds exactly
        /// the "ru-RU" key.
        /// </summary>
        public static LocalizationString Create(string invariant, string ruRU = null) => new LocalizationString(invariant, new Dictionary<string, string> { { "ru-RU", ruRU ?? invariant } });
        private LocalizationString(string invariant, Dictionary<string, string> dictionary) : base(dictionary) => _Invariant = invariant;

        public string GetValue(string cultureName = null)
        {
            var key = cultureName ?? GetCultureName();
            // GetValue("") and an empty current language both give the Russian text.
            // GetValue("en-US") finds no key and returns the invariant text.
            if (string.IsNullOrEmpty(key)) key = "ru-RU";
            return TryGetValue(key, out var s) ? s : _Invariant;
        }

        private string GetCultureName() => LocalizationClassBase.Language;
    }
}
