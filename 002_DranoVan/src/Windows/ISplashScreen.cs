using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using CalvaZa.Programms;
using RetDriver.Info.Base;
using DranoVan.Tools;

namespace DranoVan.Windows
{
    /// <summary>
    /// Интерфейс описывающий SplashScreen
    /// </summary>
    public interface ISplashScreen
    {
        /// <summary>
        /// Название приложения, запускаемого поверх экрана загрузки
        /// </summary>
        string AplicationName { get; set; }
        /// <summary>
        /// Иконка приложения, запускаемого поверх экрана загрузки
        /// </summary>
        ImageSource AplicationIcon { get; set; }
        /// <summary>
        /// Фоновое изображение
        /// </summary>
        ImageSource BackgroundImage { get; set; }
        /// <summary>
        /// Тип ретома
        /// </summary>
        RetomTypeEnum RetomType { get; set; }
        /// <summary>
        /// Список типов ретомов
        /// </summary>
        IList<RetomTypeEnum> RetomTypes { get; set; }
        /// <summary>
        /// Сообщение в лог
        /// </summary>
        /// <param name="message">Запись в лог</param>
        void AddMessage(string message);
        /// <summary>
        /// Событие, сигнализирующее о завершении загрузки приложения
        /// </summary>
        void LoadComplete();
    }
}
