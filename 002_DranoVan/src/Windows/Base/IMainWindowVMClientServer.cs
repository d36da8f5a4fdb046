using System;
using CalvaZa.Threading;
using CalvaZa.Threading.PipePool;
using DranoVan.Threading.Communication.Enums;

namespace DranoVan.Windows.Base
{
    /// <summary>
    /// Extends IPool. The advanced-mode members correspond by name to the GetAdvancedMode and
    /// SetAdvancedMode pool commands.
    /// </summary>
    public interface IMainWindowVMClientServer :  IPool
    {
        /// <summary>
        /// Делегат выполняющийся при получении информации о состоянии переключателя "Расширенный режим" с сервера
        /// </summary>
        Action<bool, object> SetAdvancedModeAction { get; set; }
        /// <summary>
        /// Делегат, выполняющийся при запросе состояния переключателя "Расширенный режим" с сервера
        /// </summary>
        Func<bool> GetAdvancedModeFunction { get; set; }
        /// <summary>
        /// Запись состояния "Расширенный/простой" режим
        /// </summary>
        /// <param name="isAdvanced">Расширенный режим</param>
        void SetAdvancedMode(bool isAdvanced);
        /// <summary>
        /// Чтение состояния "Расширенный/простой" режим
        /// </summary>
        bool GetAdvancedMode();
    }
}
