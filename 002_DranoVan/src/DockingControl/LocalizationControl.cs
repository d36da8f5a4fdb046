/*
 * Base user control that connects itself to the localization system once initialized. When it has
 * resources, OnInitialized creates a LocalizationClass and a StyleClass, loads the language and
 * then the template, and subscribes to the static language and template change events. Both
 * handlers clear and restore Template, which makes WPF reapply the template so the new texts and
 * styles appear. A style change reloads the language once localization exists.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using DranoVan.Tools;
namespace DranoVan.DockingControl
{
    [ContentProperty("Content"), DefaultProperty("Content")]
    [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
    public class LocalizationControl : UserControl
    {
        /// <summary>
        /// Kept only as a stored value; nothing in this class reads it.
        /// </summary>
        [Obsolete("Свойство BaseLocalizationURIPath устарело и больше не используется", false)]
        public string BaseLocalizationURIPath
        {
            get { return _baseLocalizationURIPath; }
            set { _baseLocalizationURIPath = value; }
        }

        #region Fild
        protected LocalizationClass _RetLocalization;
        protected StyleClass RetStyle;
        protected bool _isLoaded = false;
        private string _baseLocalizationURIPath = null;
        #endregion

        #region Constructor
        public LocalizationControl()
        {

        }
        #endregion

        #region InitialLoad
        protected override void OnInitialized(EventArgs e)
        {
            try
            {
                if ((Resources != null))
                {
                    _RetLocalization = new LocalizationClass(this);
                    RetStyle = new StyleClass(Resources);

                    _RetLocalization.LoadLanguage();
                    _RetLocalization.LoadTemplate();

                    //Добавляем обработчики изменения языка
                    System.Windows.WeakEventManager<CalvaZa.Tools.LocalizationClassBase, System.EventArgs>.AddHandler(null, "LanguageChangedEvent", LocalizationClassBase_LanguageChangedEvent);
                    // A null source subscribes to the static event, and the weak manager does not
                    // keep this control alive, so no unsubscribe is done when the control is
                    // discarded.
                    System.Windows.WeakEventManager<CalvaZa.Tools.LocalizationClassBase, System.EventArgs>.AddHandler(null, "TemplateChangedEvent", LocalizationClassBase_TemplateChangedEvent);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                // Any failure is logged to the console and rethrown wrapped, and
                // base.OnInitialized is then skipped.
                throw new NotImplementedException("Ошибка загрузки.", ex);
            }
            base.OnInitialized(e);
        }
        /// <summary>
        /// Изменение стиля
        /// </summary>
        /// <param name="oldStyle">Предыдущий стиль</param>
        /// <param name="newStyle">Новый стиль</param>
        protected override void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            base.OnStyleChanged(oldStyle, newStyle);
            // The style can change before OnInitialized has run, while _RetLocalization is still
            // null, which is why both values are checked.
            if (newStyle != null && _RetLocalization != null)
                _RetLocalization.LoadLanguage();
        }
        #endregion

        //Событие на изменение шаблона
        void LocalizationClassBase_TemplateChangedEvent(object sender, EventArgs e)
        {
            var template = Template;
            Template = null;
            Template = template;
        }
        //Событие на изменение локализации
        void LocalizationClassBase_LanguageChangedEvent(object sender, EventArgs e)
        {
            var template = Template;
            Template = null;
            Template = template;
        }
    }
}
