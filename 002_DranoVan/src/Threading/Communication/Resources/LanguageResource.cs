using CalvaZa.Tools;
using System.Globalization;

namespace DranoVan.Threading.Communication.Resources
{
    /// <summary>
    /// Класс со статическим методом получения ресурса строк
    /// в зависимости от выбранного языка
    /// </summary>
    public static class LanguageResource
    {
        #region private members

        private static ILanguageResource _resource;
        #endregion
        #region public members

        /// <summary>
        /// Метод возвращает ресурс строк в зависимости языка
        /// </summary>
        /// <param name="culture">выбранный язык</param>
        /// <returns></returns>
        public static ILanguageResource GetResource(CultureInfo culture = null)
        {
            if (culture == null)
                culture = LocalizationClassBase.DefaultThreadCurrentCulture;

            // Only "en-US" selects English. Every other culture, such as "en-GB" or "ru-RU", falls
            // back to Russian.
            switch (culture.Name)
            {
                case "en-US":
                    // The cached instance is reused while the same language is requested and is
                    // replaced only when the language changes.
                    if (_resource == null || _resource.GetType() != typeof(en_US.EnglishLanguageResource))
                        _resource = new en_US.EnglishLanguageResource(); break;
                default:
                    if (_resource == null || _resource.GetType() != typeof(ru_RU.RussianLanguageResource))
                        _resource = new ru_RU.RussianLanguageResource(); break;
            }

            return _resource;
        }
        #endregion
    }
}
