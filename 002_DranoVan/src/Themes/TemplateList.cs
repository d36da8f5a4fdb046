using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DranoVan.Themes
{
    /// <summary>
    /// Класс реализации модели данных для списка тем оформления диалоговых окон
    /// </summary>
    public class TemplateList : ObservableCollection<TemplateListNode>
    {
        #region Constructors

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="list">Список элементов для инициализации</param>
        public TemplateList(IEnumerable<TemplateListNode> list)
        {
            // Nodes keep the order of the input; a null list throws.
            foreach (var item in list)
            {
                this.Add(item);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Возвращает список тем оформления диалоговых окон по умолчанию
        /// </summary>
        /// <returns>Список тем оформления диалоговых окон по умолчанию</returns>
        public static TemplateList GetDefaultTemplateList()
        {
            // These are the two built-in themes, with Blue selected. Their names and previews come
            // from the theme files themselves, because setting FullPath loads the dictionary.
            var list = new TemplateList(new TemplateListNode[]
            {
                new TemplateListNode
                {
                    IsSelected = false,
                    IsExternal = false,
                    FullPath = "/DranoVan;component/Themes/Generic-Red.xaml"
                },
                new TemplateListNode
                {
                    IsSelected = true,
                    IsExternal = false,
                    FullPath = "/DranoVan;component/Themes/Generic-Blue.xaml"
                }
            });
            return list;
        }

        #endregion

    }

}
