using System.ComponentModel.Composition;
using Dynamics.Frameworks.Relay;

namespace CalvaZa.Programms
{
    public class ApplicationPluginConstants
    {
        public const string PluginVersion = "0.4.0";
        /// <summary>
        /// Basic programs read hardware settings from the database; Special ones run as UI blocks
        /// inside the client; Utils ones are auxiliary UI that does not work with points.
        /// </summary>
        public enum ProgrammType
        {
            /// <summary>
            /// Значение сигнализирует о том что программа не принимает участия в группах (например, DifSecCompare)
            /// </summary>
            NotGroup = -1,
            /// <summary>
            /// Программы, читающие хардварные настройки из БД. 
            /// </summary>
            Basic = 0,
            /// <summary>
            /// Программы, не поддерживающие группировки шести токовых выходов и свою группировку выходов напряжения.
            /// </summary>
            RETOM = 1,
            /// <summary>
            /// Программы, не поддерживающие рабочий режим синхронизации.
            /// </summary>
            OBSSTM32 = 2,
            /// <summary>
            /// Входят внутрь клиента как юай блок, например, manual control, sequencer, comtrade, harmonics. 
            /// </summary>
            Special = 1000,
            /// <summary>
            /// Входят внутрь клиента как юай блок, например, manual control, sequencer, comtrade, harmonics. 
            /// </summary>
            SpecialOld = 1001,

            /// <summary>
            /// Значение сигнализирует о том что программа является вспомогательной юай (заказ протоколов, просмотр хард сетепоинтов) не работает с поинтами.
            /// </summary>
            Utils = 999
        }
    }
}
