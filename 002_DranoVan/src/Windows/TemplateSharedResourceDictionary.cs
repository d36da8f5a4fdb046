/*
 * A shared resource dictionary whose Source is rewritten to follow the template chosen in
 * LocalizationClassBase. Setting Source passes the URI through GetTemplateUri, which replaces its
 * Generic-… and Template-… segments with the current template name. A weak subscription to the
 * static TemplateChangedEvent reapplies this to the current Source whenever the template changes.
 */
using CalvaZa.Tools;
using DranoVan.Tools;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace DranoVan.Windows
{
    /// <summary>
    /// ResourceDictionary whose source follows the selected template.
    /// </summary>
    [Localizability(LocalizationCategory.Ignore)]
    [Ambient]
    [UsableDuringInitialization(true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class TemplateSharedResourceDictionary : SharedResourceDictionary
    {
        /// <summary>
        /// \w stops at the dot, so in 'Template-Light.xaml' only 'Template-Light' is matched and
        /// replaced.
        /// </summary>
        private const string TemplatePattern = @"(Template-[\w]*)";
        private const string GenericPattern = @"(Generic-[\w]*)";
        private const string LanguagePattern = @"Generic-";

        private static readonly Regex GenericPatternReg = new Regex(GenericPattern);
        private static readonly Regex TemplatePatternReg = new Regex(TemplatePattern);
        private static readonly Regex LanguagePatternReg = new Regex(LanguagePattern);

        public TemplateSharedResourceDictionary()
            : base()
        {
            // A null source subscribes to a static event, and the weak manager keeps that event
            // from holding this dictionary alive.
            WeakEventManager<LocalizationClassBase, EventArgs>.AddHandler(null, "TemplateChangedEvent", LocalizationClassBase_TemplateChangedEvent);
        }

        public new Uri Source
        {
            get
            {
                return base.Source;
            }

            set
            {
                // Setting goes through SetSource, so the stored base.Source is the rewritten URI,
                // not the one assigned.
                SetSource(value);
            }
        }

        private void LocalizationClassBase_TemplateChangedEvent(object sender, EventArgs e)
        {
            // Source already holds a rewritten URI; the patterns match its current segment and
            // swap in the new template name.
            if (Source != null) SetSource(Source);
        }
        
        private Uri GetTemplateUri(Uri source)
        {
            // Resolve Uri to localized one
            string translation = LocalizationClassBase.GetTemplate();
            string originalString = source.OriginalString;
            if (!string.IsNullOrEmpty(translation))
            {
                // Example: a template of 'Generic-Dark' reduces to 'Dark', so
                // '/Themes/Generic-Light.xaml' becomes '/Themes/Generic-Dark.xaml'.
                translation = LanguagePatternReg.Replace(GenericPatternReg.Match(translation).Value, "");
                if(GenericPatternReg.Match(originalString).Success) originalString = GenericPatternReg.Replace(originalString, LanguagePattern + translation);
                if (TemplatePatternReg.Match(originalString).Success) originalString = TemplatePatternReg.Replace(originalString, "Template-" + translation);
            }
            Uri uri;
            // If the rewritten string is not a valid URI, the unmodified source is used instead.
            if (Uri.TryCreate(originalString, UriKind.RelativeOrAbsolute, out uri))
            {
                return uri;
            }
            else
            {
                // else use the original source
                return source;
            }
        }

        private void SetSource(Uri source)
        {
            try
            {
                // An IOException while loading the rewritten URI falls back to loading the
                // original URI.
                base.Source = GetTemplateUri(source);
            }
            catch (IOException)
            {
                // if this fails, then load the original Uri instead
                base.Source = source;
            }
        }
    }
}
