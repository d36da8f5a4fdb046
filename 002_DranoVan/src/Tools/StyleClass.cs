using System;
using System.Linq;
using System.Windows;
using CalvaZa.Log;
using DranoVan.Windows;

namespace DranoVan.Tools
{
    /// <summary>
    /// Gives an element's resources the framework's styles (Themes/Generic.xaml) unless a theme
    /// dictionary is already merged there, as the main window does for itself.
    /// </summary>
    public class StyleClass
    {
        private const string GenericSource = "/DranoVan;component/Themes/Generic.xaml";

        public StyleClass(ResourceDictionary resources)
        {
            if (resources.MergedDictionaries.Any(x => x.Contains("ResourceDictionaryName")))
                return;
            try
            {
                resources.MergedDictionaries.Add(new SharedResourceDictionary { Source = new Uri(GenericSource, UriKind.Relative) });
            }
            catch (Exception ex)
            {
                // Without the theme the element keeps the default look.
                Logging.LogWriteException<StyleClass>(ex);
            }
        }
    }
}
