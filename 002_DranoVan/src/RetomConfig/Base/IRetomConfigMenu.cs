using System.Collections.ObjectModel;
using System.Windows;
namespace DranoVan.RetomConfig.Base
{
    /// <summary>
    /// Описывает реализацию меню для конфигуратора ретома
    /// </summary>
    public interface IRetomConfigMenu
    {
        /// <summary>
        /// Выводит меню
        /// </summary>
        ObservableCollection<UIElement> MenuItems { get; }
    }
}
