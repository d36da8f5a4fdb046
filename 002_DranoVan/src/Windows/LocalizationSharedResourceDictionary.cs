/*
 * Resource dictionary whose Source URI is rewritten so that any ru-RU or en-US segment matches
 * LocalizationClassBase.Language. The setter rewrites on assignment. The language-changed handler
 * rewrites the current Source and assigns it back through the same setter, which reloads the
 * dictionary for the new language.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;
using CalvaZa.Tools;

namespace DranoVan.Windows
{
    [Ambient]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Localizability(LocalizationCategory.Ignore)]
    [UsableDuringInitialization(true)]
    public class LocalizationSharedResourceDictionary : SharedResourceDictionary
    {
        private const string Pattern = "(ru-RU)|(en-US)";

        public static readonly Regex RGX = new Regex(Pattern);

        /// <summary>
        /// Weak subscription to the static event (null source), so the app-wide event does not keep
        /// each dictionary alive.
        /// </summary>
        public LocalizationSharedResourceDictionary() => WeakEventManager<LocalizationClassBase, EventArgs>.AddHandler((LocalizationClassBase) null, "LanguageChangedEvent", new EventHandler<EventArgs>(this.LocalizationClassBase_LanguageChangedEvent));

        public new Uri Source
        {
            get => base.Source;
            set
            {
              
                // In the designer the URI is kept as written.
                if (DesignMode.IsInDesignMode)
                {
                    base.Source = value;
                }
                else
                {

                    var language = LocalizationClassBase.Language;
                    // A URI that already contains the current language is used unchanged.
                    if (value.OriginalString.Contains(LocalizationClassBase.Language))
                    {
                        base.Source = value;
                    }
                    else
                    {
                        string originalString = value.OriginalString;
                        string replacement = language;
                        // Replaces every culture tag: with language en-US,
                        // /App;component/Lang/ru-RU/Strings.xaml becomes
                        // /App;component/Lang/en-US/Strings.xaml.
                        string str = LocalizationSharedResourceDictionary.RGX.Replace(originalString, replacement);
                        Uri result;
                        if (Uri.TryCreate(str, UriKind.RelativeOrAbsolute, out result))
                        {
                            // If the rewritten string is not a valid URI, or it equals the current
                            // Source, the original value is assigned instead.
                            if (this.Source == (Uri) null || !result.OriginalString.Equals(this.Source.OriginalString))
                                value = result;
                        }

                        base.Source = value;
                    }
                }
            }
            
        }

        private void LocalizationClassBase_LanguageChangedEvent(object sender, EventArgs e)
        {
            string language = LocalizationClassBase.Language;
            if (this.Source == (Uri) null || this.Source.OriginalString.Contains(language))
                return;
            string originalString = this.Source.OriginalString;
            string replacement = language;
            string str = LocalizationSharedResourceDictionary.RGX.Replace(originalString, replacement);
            Uri result;
            if (!Uri.TryCreate(str, UriKind.RelativeOrAbsolute, out result))
                return;
            // Assigning this.Source goes through the setter above, which now finds the language in
            // the URI and hands it to the base.
            if (result != (Uri) null && this.Source != (Uri) null && !this.Source.OriginalString.Equals(str))
                this.Source = result;
        }
    }
}
