using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CalvaZa.Log;
using CalvaZa.Tools;
using DranoVan.Windows;

namespace DranoVan.Tools
{
    /// <summary>
    /// Language and template dictionaries of one element's resources. The language dictionary is
    /// "&lt;base directory&gt;/&lt;language&gt;/LocalizationDictionary.&lt;language&gt;.xaml" and the
    /// template dictionary is the current template's source; both follow later language and
    /// template changes by themselves.
    /// </summary>
    public class LocalizationClass : LocalizationClassBase
    {
        private const string DefaultResourcesDirectory = "/DranoVan;component/Windows/Resources";

        private readonly ResourceDictionary _resources;
        private readonly FrameworkElement _element;
        private string _baseResourcesDirectory = DefaultResourcesDirectory;
        private ResourceDictionary _language;

        public LocalizationClass(ResourceDictionary resources)
        {
            _resources = resources;
        }

        public LocalizationClass(FrameworkElement element)
            : this(element.Resources)
        {
            _element = element;
        }

        public FrameworkElement GetParentElement() => _element;

        public bool IsRu() => Language == "ru-RU";

        public bool IsEn() => Language == "en-US";

        /// <summary>
        /// Pack path of the folder with the language subfolders, e.g.
        /// "/DranoVan;component/ToolBar/Resources".
        /// </summary>
        public void SetBaseResourcesDirectory(string directory)
        {
            _baseResourcesDirectory = directory.TrimEnd('/');
        }

        public void LoadLanguage()
        {
            if (_language != null)
                _resources.MergedDictionaries.Remove(_language);
            _language = new LocalizationSharedResourceDictionary
            {
                Source = new Uri(string.Format("{0}/{1}/LocalizationDictionary.{1}.xaml", _baseResourcesDirectory, Language), UriKind.RelativeOrAbsolute)
            };
            _resources.MergedDictionaries.Add(_language);
        }

        public void LoadTemplate()
        {
            UpdateVisual();
        }

        /// <summary>
        /// Brings this element's own dictionaries to the current template.
        /// </summary>
        public void UpdateVisual()
        {
            ChangeTemplateMergedDictionaries(_element, _resources.MergedDictionaries);
        }

        /// <summary>
        /// Adds the current template's dictionary to the collection unless it holds one already
        /// (that one follows template changes itself), then redraws the element.
        /// </summary>
        public static void ChangeTemplateMergedDictionaries(FrameworkElement element, Collection<ResourceDictionary> dictionaries)
        {
            string template = GetTemplate();
            if (!string.IsNullOrEmpty(template) && !dictionaries.OfType<TemplateSharedResourceDictionary>().Any())
            {
                try
                {
                    dictionaries.Add(new TemplateSharedResourceDictionary { Source = new Uri(template, UriKind.RelativeOrAbsolute) });
                }
                catch (Exception ex)
                {
                    Logging.LogWriteException<LocalizationClass>(ex);
                }
            }
            element?.InvalidateVisual();
        }
    }
}
