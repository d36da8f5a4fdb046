/*
 * Keeps one process-wide interface language and a display template, and notifies subscribers when
 * either changes. The language lives in a settings node that InitLocalization registers with
 * SettingsProvider; the static constructor runs it, and it reduces any culture other than en-US or
 * ru-RU to ru-RU. Setting the language raises both language events, then forwards the language to
 * an optional pool given through SetPool. All three events share one lock.
 */
using System;
using CalvaZa.Log;
using System.Globalization;
using CalvaZa.Tools.SettingsProvider;

namespace CalvaZa.Tools
{
    public class LocalizationClassBase
    {
        public static readonly object _event_locker = new object();

        #region Localization
        private static ILocalizationClassBase _pool = null;
        public static CultureInfo DefaultThreadCurrentCulture { get; protected set; }

        private static bool _Inited = false;

        private static readonly LocalizatonClassProviderNode LanguageProvider = new LocalizatonClassProviderNode();

        public static string Language
        {
            get
            {
                // While initialization has failed, every read retries InitLocalization. If that
                // fails again, the read returns the ru-RU fallback name.
                return _Inited || InitLocalization() ?
                    LanguageProvider.Language : DefaultThreadCurrentCulture.Name;
            }
            set
            {
                // Writes are dropped until initialization succeeds. The value is stored as given,
                // with no en-US/ru-RU check, and the log line reads it back from the provider.
                if (_Inited || InitLocalization())
                {
                    LanguageProvider.Language = value;
                    Logging.LogWriteLine(String.Format("Set language to [{0}]", Language),
                                Logging.LogLevelEnum.LogLevelOK, true);
                }
            }
        }

        public static string Template
        {
            get;
            set;
        }

        public static bool IsInnerTemplate { get; private set; }

        private static event EventHandler _language_changed_event;

        public static event EventHandler LanguageChangedEvent
        {
            add { lock (_event_locker) { _language_changed_event += value; } }
            remove { lock (_event_locker) { _language_changed_event -= value; } }
        }

        private static void OnLanguageChangedEvent(object s, EventArgs e)
        {
            EventHandler handler;

            // The delegate is copied under the lock and invoked outside it, so other threads can
            // subscribe or unsubscribe while handlers run. Handlers receive null as the sender,
            // whereas SecondLanguageChangedEvent passes the caller on.
            lock (_event_locker)
            {
                handler = _language_changed_event;
            }

            if (handler != null)
                handler(null, e);
        }

        private static event EventHandler _second_language_changed_event;

        public static event EventHandler SecondLanguageChangedEvent
        {
            add { lock (_event_locker) { _second_language_changed_event += value; } }
            remove { lock (_event_locker) { _second_language_changed_event -= value; } }
        }

        private static void OnSecondLanguageChangedEvent(object s, EventArgs e)
        {
            EventHandler handler;

            lock (_event_locker)
            {
                handler = _second_language_changed_event;
            }

            if (handler != null) handler(s, e);
        }

        private static event EventHandler _template_changed_event;

        public static event EventHandler TemplateChangedEvent
        {
            add { lock (_event_locker) { _template_changed_event += value; } }
            remove { lock (_event_locker) { _template_changed_event -= value; } }
        }

        private static void OnTemplateChangedEvent(object s, EventArgs e)
        {
            EventHandler handler;

            lock (_event_locker)
            {
                handler = _template_changed_event;
            }

            if (handler != null) handler(null, e);
        }

        protected string LocalTemplate { get; set; }

        static public string GlobalTemplate = null;

        static LocalizationClassBase()
        {
            InitLocalization();
        }

        /// <summary>
        /// Always raises both events and notifies the pool, even when the language is unchanged.
        /// The static overload skips all of this in that case.
        /// </summary>
        public void SetLanguage(string language)
        {
            Language = language;
            OnLanguageChangedEvent(this, new EventArgs());
            OnSecondLanguageChangedEvent(this, new EventArgs());

            if (_pool != null)
                _pool.SetLocalization(language);
        }

        public void SetLanguage()
        {
            OnLanguageChangedEvent(this, new EventArgs());
            OnSecondLanguageChangedEvent(this, new EventArgs());
        }

        static public void SetLanguage(object sender, string lang)
        {
            if (Language == lang) return;

            Language = lang;

            OnLanguageChangedEvent(sender, new EventArgs());
            OnSecondLanguageChangedEvent(sender, new EventArgs());

            if (_pool != null)
                _pool.SetLocalization(lang);
        }

        static public string GetLanguage() { return Language; }

        static public void SetPool(ILocalizationClassBase pool)
        {
            _pool = pool;
        }

        public static bool InitLocalization()
        {
            try
            {
                // The flag is set first so the Language reads and writes below go straight to the
                // provider instead of recursing back into InitLocalization.
                _Inited = true;

                SettingsProvider.SettingsProvider.Instance.AddSettingsNode(LanguageProvider);

                // An empty stored language takes the current culture's name. For example, de-DE
                // becomes ru-RU in InvalidateLanguage.
                if (string.IsNullOrEmpty(Language))
                {
                    Language = CultureInfo.CurrentCulture.Name;
                }

                InvalidateLanguage();


                DefaultThreadCurrentCulture = new CultureInfo(Language);

                return true;
            }
            catch (Exception ex)
            {
                // A failure leaves the class uninitialized, so later Language accesses retry, and
                // it fixes the fallback culture at ru-RU.
                _Inited = false;

                Console.WriteLine(ex);

                DefaultThreadCurrentCulture = new CultureInfo("ru-RU");

                return false;
            }
        }

        private static void InvalidateLanguage()
        {
            switch (Language)
            {
                case "en-US":
                case "ru-RU":
                    break;

                default:
                    Language = "ru-RU";
                    break;
            }
        }

        public void SetTemplate(string template, bool isInner = true)
        {
            // A non-null GlobalTemplate overrides the argument: with GlobalTemplate set to A,
            // SetTemplate("B") applies A. Empty templates and this instance's current template are
            // ignored, so the event fires only on a change.
            if (GlobalTemplate != null)
                template = GlobalTemplate;

            if (LocalTemplate == template || string.IsNullOrEmpty(template))
                return;

            LocalTemplate = template;

            if (Template != template)
            {
                Template = template;
            }

            IsInnerTemplate = isInner;

            OnTemplateChangedEvent(this, new EventArgs());
        }


        /// <summary>
        /// Sets the shared template and raises the event unconditionally, leaving LocalTemplate and
        /// IsInnerTemplate untouched.
        /// </summary>
        static public void SetTemplate(object sender, string template)
        {
            Template = template;

            OnTemplateChangedEvent(sender, new EventArgs());
        }


        static public string GetTemplate() { return Template; }
        #endregion
    }
}
