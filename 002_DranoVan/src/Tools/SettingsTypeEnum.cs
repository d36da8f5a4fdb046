using System;

namespace DranoVan.Tools
{
    /// <summary>
    /// Тип параметра для записи в настройки.
    /// </summary>
    [Flags]
    public enum SettingsTypeEnum
    {
        /// <summary>
        /// Не записывать.
        /// </summary>
        None = 0,
        /// <summary>
        /// Локальный параметр.
        /// </summary>
        Local = 1,
        /// <summary>
        /// Глобальный параметр.
        /// </summary>
        Global = 2,
        /// <summary>
        /// Пользовательский параметр.
        /// </summary>
        User = 4
    }
}
