using System;

namespace DranoVan.ToolBar.Base
{
    /// <summary>
    /// Описывает набор всех возможных пунктов меню для ToolBarMenu
    /// </summary>
    [Flags]
    public enum MainToolBarMenuItemsEnum
    {
        /// <summary>
        /// Выводит пункт меню "Файл"
        /// </summary>
        File = 1,
        /// <summary>
        /// Выводит пункт меню "Тест"
        /// </summary>
        Test = 2,
        /// <summary>
        /// Выводит пункт меню "Сервис"
        /// </summary>
        Tools = 4,
        /// <summary>
        /// Выводит пункт меню "Опции"
        /// </summary>
        Options = 8,
        /// <summary>
        /// Выводит пункт меню "?"
        /// </summary>
        Help = 16
    }
}
