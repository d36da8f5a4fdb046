using CalvaZa.NotifyPropertyChanged;
using CalvaZa.Tools;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DranoVan.Themes
{
    /// <summary>
    /// Класс реализации модели данных для одного элемента темы диалоговых окон
    /// </summary>
    public class TemplateListNode : PropertyChangedBase
    {
        #region Fields

        /// <summary>
        /// Only the FullPath setter assigns this. The language-change handler re-reads the name
        /// from it, so nodes whose dictionary failed to load keep their name.
        /// </summary>
        private ResourceDictionary _dictionary = null;
        private ImageSource _image_source = null;
        private BitmapImage _bi_image = null;
        private string _fullPath = null;
        private bool _IsSelected;
        private bool _IsExternal;
        private string _Name;

        #endregion

        #region Properties

        /// <summary>
        /// Состояние выделения
        /// </summary>
        public bool IsSelected
        {
            get => _IsSelected;
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Признак того, что тема является внешней
        /// </summary>
        /// <remarks>
        /// Внешние темы недоступны к удалению через интерфейс
        /// </remarks>
        public bool IsExternal
        {
            get => _IsExternal;
            set
            {
                if (_IsExternal != value)
                {
                    _IsExternal = value;
                    RaisePropertyChanged(nameof(IsExternal));
                }
            }
        }

        /// <summary>
        /// Наименование темы
        /// </summary>
        public string Name
        {
            get => _Name;
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Полный путь к файлу с данными ResourceDictionary
        /// </summary>
        [NoMagic]
        public string FullPath
        {
            get => _fullPath;
            set
            {
                _fullPath = value;

                // пытаемся прочитать содержимое файла
                try
                {
                    // The Uri is relative, so FullPath must be a component path such as
                    // "/DranoVan;component/Themes/Generic-Red.xaml". If loading fails, the
                    // catch leaves the previous dictionary, name and image in place.
                    _dictionary = new ResourceDictionary { Source = new Uri(_fullPath, UriKind.Relative) };
                    // A missing "Theme_Name" key gives null, so Name is cleared.
                    Name = _dictionary["Theme_Name"] as string;
                    // The preview is stored in the theme file as a Base64 string. If it is missing
                    // or empty, ImageSource stays as before, null for a new node.
                    var img = _dictionary["ResourceDictionaryImage"] as string;
                    if (!string.IsNullOrEmpty(img))
                    {
                        var imgByte = Convert.FromBase64String(img);
                        _bi_image = new BitmapImage();
                        _bi_image.BeginInit();
                        _bi_image.StreamSource = new MemoryStream(imgByte);
                        _bi_image.EndInit();
                        _image_source = _bi_image;
                    }
                }
                catch
                {
                    ;
                }
            }
        }

        /// <summary>
        /// Источник изображения
        /// </summary>
        public ImageSource ImageSource => _image_source;

        #endregion

        #region Constructor

        /// <summary>
        /// Конструктор
        /// </summary>
        public TemplateListNode()
        {
            // подписка на прием события смены языка
            LocalizationClassBase.SecondLanguageChangedEvent += LocalizationClassBase_LanguageChangedEvent;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public TemplateListNode(bool isSelected, bool isExternal, string name, string fullPath)
        {
            // FullPath is set after Name, so a name read from the theme file replaces the name
            // argument.
            IsSelected = isSelected;
            IsExternal = isExternal;
            Name = name;
            FullPath = fullPath;

            // Reuses the dictionary loaded by the FullPath setter; the name lookup below is guarded.
            try
            {
                Name = _dictionary["Theme_Name"] as string;
            }
            catch
            {
            }

            // подписка на прием события смены языка
            LocalizationClassBase.LanguageChangedEvent += LocalizationClassBase_LanguageChangedEvent;

        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Обработчик промежуточного события смены локализации
        /// </summary>
        private void LocalizationClassBase_LanguageChangedEvent(object sender, EventArgs e)
        {
            // Re-reads the localized theme name after a language switch.
            if (_dictionary != null)
            {
                Name = _dictionary["Theme_Name"] as string;
            }

        }



        #endregion
    }


}
