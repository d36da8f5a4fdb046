/*
 * Gives the Russian version of the same ILanguageResource texts: log messages, range-check errors,
 * dialog prompts and fault titles. Each property returns a constant literal, and a caller chooses
 * between this class and the English one to change the language. Placeholders keep the same
 * numbering as the English strings, so one set of format arguments works with either language,
 * even where the wording or punctuation around them differs.
 */
namespace DranoVan.Windows.Resources.ru_RU
{
    /// <summary>
    /// Holds no state; a member added to ILanguageResource must be added here as well, or the class
    /// no longer compiles.
    /// </summary>
    internal class RussianLanguageResource : ILanguageResource
    {
        /// <summary>
        /// The {0} slot takes the server; the three lines after it follow the same single-argument
        /// pattern.
        /// </summary>
        public string Loging_ConnectedToServerMessage { get { return "Соединение с сервером {0}."; } }
        public string Loging_CanNOT_ConnectedToServerMessage { get { return "Не удалось подключиться к серверу: {0}."; } }
        public string Loging_ConnectedToDefaultServerMessage { get { return "Debug Mode: Подключение к серверу {0}."; } }
        public string Loging_CanNOT_ConnectedToDefaultServerMessage { get { return "Debug Mode: Не удалось подключиться к серверу: {0}."; } }
        /// <summary>
        /// Unlike the English text, the value in {0} is wrapped in quotes, but the same single
        /// argument is expected.
        /// </summary>
        public string Loging_RetomTypeParse { get { return "Получен тип РЕТОМа: '{0}'."; } }
        public string Loging_Error_RetomTypeParse { get { return "ОШИБКА Получения типа прибора: Не удалось разобрать строку: '{0}'."; } }
        public string Loging_RetomConnectionTypeParse { get { return "Тип подключения РЕТОМа: {0}."; } }
        public string Loging_Error_RetomConnectionTypeParse { get { return "ОШИБКА Получения типа соединения: Не удалось разобрать строку: '{0}'."; } }
        /// <summary>
        /// Takes no arguments and is logged as it stands.
        /// </summary>
        public string Loging_PipeServerOK { get { return "Поток журнала перенаправлен на основную программу."; } }
        public string Loging_StartApplication { get { return "Начальная загрузка выполнена: Запуск программы."; } }
        public string Loging_CloseApplication { get { return "Завершение програмы."; } }
        public string Loging_ApplicationLoadComplite { get { return "Загрузка программы закончена."; } }
        public string Loging_SetLanguage { get { return "Локализация '{0}' установлена."; } }
        public string Loging_SetTemplate { get { return "Шаблон '{0}' установлен."; } }


        public string TextBoxValid_Error_RangeError_Header { get { return "Ошибка диапазона."; } }
        /// <summary>
        /// With 12, 0 and 10 as arguments this gives "Значение 12 выходит за пределы диапазона: [ 0
        /// ... 10 ]." The bounds are separated by an ellipsis with spaces instead of the English
        /// colon.
        /// </summary>
        public string TextBoxValid_Error_RangeError_Message { get { return "Значение {0} выходит за пределы диапазона: [ {1} ... {2} ]."; } }

        public string Error_Title { get { return "Ошибка"; } }
        public string Help_NotFound { get { return "Файл помощи '{0}' не найден."; } }

        public string MainWindow_Exception { get { return "Ошибка выполнения программы"; } }
        /// <summary>
        /// The space before \n is part of the literal and ends up at the end of the first displayed
        /// line.
        /// </summary>
        public string MainWindow_SelectDevice { get { return "Прибор для работы не выбран. \nВыберите прибор с которым хотите работать."; } }
        public string MainWindow_SelectDevice_Title { get { return "Прибор для работы не выбран."; } }
        public string MainWindow_DeviceSearching { get { return "Подождите. Идет поиск доступных приборов."; } }
        public string MainWindow_DeviceSearching_Title { get { return "Идет поиск РЕТОМа"; } }
        /// <summary>
        /// {0} is the device number, as in the other per-device prompts below.
        /// </summary>
        public string MainWindow_DeviceCheckConnection { get { return "Подождите. Идет проверка связи с РЕТОМ №{0}."; } }
        public string MainWindow_DeviceNotRespond_WaitReady { get { return "Прибор не ответил на запрос поиска. \nОжидание готовности."; } }
        public string MainWindow_WaitReady { get { return "Ожидание готовности прибора"; } }
        public string MainWindow_RetomNotAvailable { get { return "РЕТОМ не доступен"; } }
        public string MainWindow_RetomNetProblem { get { return "Проблема в сети"; } }
        public string MainWindow_RetomNotFound_ConnectOther { get { return "РЕТОМ №{0} не найден в сети. Подключиться к другому прибору?"; } }
        public string MainWindow_RetomNotRespond_ChangeIP { get { return "РЕТОМ №{0} не отвечает, возможно не верно задан IP-адрес. Назначить другой IP-адрес?"; } }
        public string MainWindow_RetomDublicateIP_ChangeIP { get { return "IP-адрес РЕТОМ №{0} конфликтует с другим устройством в сети. Сменить IP-адрес?"; } }
        public string MainWindow_RetomBusyByOtherProgram { get { return "РЕТОМ №{0} занят другой программой."; } }
        public string MainWindow_CheckFirmareVersion { get { return "Проверка внутренней версии РЕТОМа"; } }
        public string MainWindow_NeedUpdateRetomFirmware { get { return "Необходимо обновить внутреннее ПО РЕТОМа"; } }
        /// <summary>
        /// Uses the same three ordered slots as the English text, so one argument list fills either
        /// language.
        /// </summary>
        public string MainWindow_StartRetomFirmwareUpdate { get { return "Внутренняя версия прибора РЕТОМ [{0}] {1} меньше рекомендуемой {2}. \nЗапустить обновление РЕТОМа?"; } }
        public string MainWindow_FirmwareVersionLessThanRecommended { get { return "Версия внутреннего ПО меньше рекомендуемой"; } }
        public string MainWindow_NotWaitResponce { get { return "Не дождались сообщения включения прибора"; } }
        public string MainWindow_ProgramLoadingError { get { return "В процессе загрузки программы возникли ошибки."; } }

        /// <summary>
        /// Titles with no arguments; only UnknownFault expects a value in {0}.
        /// </summary>
        public string MainWindow_Fault_Title { get { return "Авария"; } }
        public string MainWindow_MmsFault_Title { get { return "Ошибка логики MMS"; } }
        public string MainWindow_SyncFault_Title { get { return "Ошибка синхронизации приборов"; } }
        public string MainWindow_UnknownFault { get { return "Неизвестная авария: {0}"; } }

        /// <summary>
        /// Both closing messages are fixed text without placeholders.
        /// </summary>
        public string IECComm_NotRetomFound { get { return "Кроме устройств МЭК 61850 не найдено ни одного РЕТОМа."; } }
        public string TM_9_ConnectionError { get { return "Ошибка подключения ТМ-9: каждый РЕТОМ должен стоять в своём слоте ТМ-9."; } }
    }
}
