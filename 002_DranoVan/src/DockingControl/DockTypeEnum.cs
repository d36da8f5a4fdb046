namespace DranoVan.DockingControl
{
    /// <summary>
    /// Тип обьекта привязанного через DragAndDrop
    /// </summary>
    public enum DockTypeEnum
    {
        /// <summary>
        /// Строка
        /// </summary>
        Row,
        /// <summary>
        /// Колонка
        /// </summary>
        Column,
        /// <summary>
        /// Таб
        /// </summary>
        Tab,
        /// <summary>
        /// Окно
        /// </summary>
        Window,
        /// <summary>
        /// Обычный контрол
        /// </summary>
        Control
    }
}
