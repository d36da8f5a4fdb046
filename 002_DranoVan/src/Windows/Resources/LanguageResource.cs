/*
 * Returns a language resource chosen by culture name: "en-US" gives the English resource and every
 * other name gives the Russian one. A null culture is replaced by the default thread culture. One
 * instance is cached in a static field and replaced only when the cached type differs from the
 * chosen language's type.
 */
using System.Globalization;
using CalvaZa.Tools;

namespace DranoVan.Windows.Resources
{
    class LanguageResource 
    {
        private static ILanguageResource _resource = null;
        public static ILanguageResource GetResource(CultureInfo culture = null)
        {
            if (culture == null)  
                culture = LocalizationClassBase.DefaultThreadCurrentCulture;

            switch (culture.Name) {
                case "en-US":
                    if (_resource == null || _resource.GetType() != typeof(DranoVan.Windows.Resources.en_US.EnglishLanguageResource)) _resource = new DranoVan.Windows.Resources.en_US.EnglishLanguageResource(); break;
                default:
                    if (_resource == null || _resource.GetType() != typeof(DranoVan.Windows.Resources.ru_RU.RussianLanguageResource)) _resource = new DranoVan.Windows.Resources.ru_RU.RussianLanguageResource(); break;
            }
            return _resource;
        }

    }

}
