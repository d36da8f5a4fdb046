/*
 * Holds the program's user-facing texts as static readonly LocalizationString fields. Each field
 * is created from an English text followed by its Russian counterpart. Nested static classes group
 * the texts under the name of the screen or view model they carry, and a text is reached through
 * its nested path. Each field is set once, when its nested class is first used, and cannot be
 * reassigned. Texts containing {0} are composite format templates that need one argument filled in
 * before display.
 */
using CalvaZa.Resources;

namespace DranoVan.RetomConfig.Resources
{
    public static class RetomConfigLocalization
    {

        /// <summary>
        /// General messages: an error caption, and the text shown when the device search plugin
        /// cannot be loaded.
        /// </summary>
        public static class Message
        {
            /// <summary>
            /// Has the same pair of texts as BinaryOutputsViewModel.ErrorTitle and
            /// RetomListViewModel.ErrorTitle, but it is a separate instance, so editing one leaves
            /// the others unchanged.
            /// </summary>
            public static readonly LocalizationString ErrorTitle =
                LocalizationString.Create(
                    "Error",
                    "Ошибка");

            public static readonly LocalizationString FailedLoadSearchPlugin =
                LocalizationString.Create(
                    "Error: Failed to load the device search plugin.",
                    "Ошибка: Не удалось загрузить плагин поиска приборов.");

        }

        /// <summary>
        /// Texts for the IEC 61850 window, including the confirmations asked when the window is
        /// closed while a mode keeps running in the background.
        /// </summary>
        public static class Iec61850
        {
            public static readonly LocalizationString WindowTitle =
                LocalizationString.Create(
                    "IEC-61850",
                    "МЭК-61850");
            /// <summary>
            /// Each language's text is built from several literals joined with +. It ends with a
            /// yes/no question placed after a blank line made by two newline characters.
            /// </summary>
            public static readonly LocalizationString CloseOnActiveMode =
                LocalizationString.Create(
                    "IEC61850 mode is active." +
                    "When the window is closed, the running will continue in the background." +
                    "To stop running, use the \"Stop\" button in this current window.\n\nClose a window?",
                    "Режим МЭК61850 активен." +
                    "При закрытии окна выдача продолжится в фоновом режиме." +
                    "Для остановки выдачи воспользуйтесь кнопкой \"Стоп\" в данном текущем окне." +
                    "\n\nЗакрыть окно ?");

            /// <summary>
            /// Same layout as CloseOnActiveMode, for the state in which MMS reports are still being
            /// received.
            /// </summary>
            public static readonly LocalizationString CloseOnActiveMmsReport =
                LocalizationString.Create(
                    "MMS-report listerning is active." +
                    "When the window is closed, the listerning will continue in the background." +
                    "To stop running, use the \"Stop\" button in this current window.\n\nClose a window?",
                    "Режим прослушивания MMS-отчетов активен." +
                    "При закрытии прослушивание продолжится в фоновом режиме." +
                    "Для остановки выдачи воспользуйтесь кнопкой \"Стоп\" в данном текущем окне." +
                    "\n\nЗакрыть окно ?");
        }

        /// <summary>
        /// Title and instructions for binding a RETOM-61850 device to the computer. The title is
        /// phrased as a question.
        /// </summary>
        public static class ChangeAssociationWizardPageVM
        {
            public static readonly LocalizationString BindTitle =
                LocalizationString.Create(
                    "Bind RETOM-61850 to the computer?",
                    "Привязать РЕТОМ-61850 к компьютеру?");

            /// <summary>
            /// Names a button on the device's rear panel and the "Yes" answer, so the wording has
            /// to follow the labels on the device and in the dialog.
            /// </summary>
            public static readonly LocalizationString BindMessage =
                LocalizationString.Create(
                    "To bind the device to the computer, briefly press the \"Bind\" button on the rear panel of the device, and then the \"Yes\" button.",
                    "Для привязки устройства к компьютеру кратковременно нажмите кнопку \"Привязка\", а затем кнопку \"Да\".");
        }

        /// <summary>
        /// Messages for the wizard page that assigns a new IP address: no free address found, no
        /// answer from the device, and a wait notice.
        /// </summary>
        public static class NewIPAddressWizardPageVM
        {

            /// <summary>
            /// The \n splits the message onto two lines. BaseWizardViewModel.NoFreeIP has the same
            /// English text as a separate field.
            /// </summary>
            public static readonly LocalizationString NoFreeIPMessage =
                LocalizationString.Create(
                    "No free IP addresses were found.\nContact your system administrator for help.",
                    "Не найдено ни одного свободного IP-адреса. \nОбратитесь к системному администратору за помощью.");

            public static readonly LocalizationString NoResponceMessage =
                LocalizationString.Create(
                    "RETOM did not respond to the request.",
                    "РЕТОМ не ответил на запрос.");

            /// <summary>
            /// Same English text as BaseWizardViewModel.WaitChangingIP, kept as its own field.
            /// </summary>
            public static readonly LocalizationString ChangeIPWait =
                LocalizationString.Create(
                    "Changing the IP-address. Wait.",
                    "Изменение IP-адреса. Подождите.");
        }

        /// <summary>
        /// A single message for when no RETOM search modules are found.
        /// </summary>
        public static class RetomSearchWizardPageVM
        {
            public static readonly LocalizationString ModulesNotFound =
                LocalizationString.Create(
                    "RETOM search modules not found",
                    "Не найдены модули поиска РЕТОМа");
        }

        /// <summary>
        /// Texts for the discrete outputs screen, with its own copy of the error caption.
        /// </summary>
        public static class BinaryOutputsViewModel
        {
            public static readonly LocalizationString ErrorTitle =
                LocalizationString.Create(
                    "Error",
                    "Ошибка");
            /// <summary>
            /// The limit of two outputs is written into both language texts as words, with no
            /// placeholder for it.
            /// </summary>
            public static readonly LocalizationString MoreThan2SpecialOutput =
                LocalizationString.Create(
                    "Discrete outputs with modes are already used: From the active input, or KQT or KQC. It is allowed to use no more than two discrete outputs with these types.",
                    "Уже используются дискретные выходы с режимами: От активного входа, или РПО или РПВ. Допускается использовать не больше двух дискретных выходов с данными типами.");

        }

        /// <summary>
        /// Texts for the general settings view model: a notice that a device was added, and a
        /// question about loading default settings.
        /// </summary>
        public static class GeneralViewModel
        {
            public static readonly LocalizationString AddedNewDevice =
                LocalizationString.Create(
                    "Added new device.",
                    "Добавлен новый прибор.");

            /// <summary>
            /// {0} is filled with the text placed right after "RETOM-" in both languages, and the
            /// question follows on a new line.
            /// </summary>
            public static readonly LocalizationString ApplyDefaultSettings =
            LocalizationString.Create(
                "Added device RETOM-{0}, which cannot be compared with the previous configuration.\nDownload the default settings?",
                "Добавлен прибор RETOM-{0}, который не возможно сопоставить с предыдущей конфигурацией.\nЗагрузить параметры по умолчанию?");
        }

        /// <summary>
        /// Messages for the wizard base view model: device checks, network interface checks,
        /// association errors and IP change errors.
        /// </summary>
        public static class BaseWizardViewModel
        {
            /// <summary>
            /// Asks whether to add a device that does not answer, with the question on its own line
            /// after the \n.
            /// </summary>
            public static readonly LocalizationString DeviceNotResponding =
                LocalizationString.Create(
                    "The device is not responding. \nAll the same, add it to the list?",
                    "Прибор не отвечает на запросы. \nВсе равно его добавить в список?");

            public static readonly LocalizationString WaitCheckingNetworkInterfaces =
                LocalizationString.Create(
                    "Wait while checking the network interfaces of the computer.",
                    "Подождите, идет проверка сетевых интерфейсов компьютера.");

            public static readonly LocalizationString CheckingNetworkInterfaces =
                LocalizationString.Create(
                    "Checking network interfaces",
                    "Проверка сетевых интерфейсов");
            /// <summary>
            /// A short reason text with no retry question of its own.
            /// </summary>
            public static readonly LocalizationString TimeOutButtonPress =
                LocalizationString.Create(
                    "Timed out (button was not pressed).",
                    "Превышено время ожидания (кнопка не была нажата).");

            /// <summary>
            /// {0} takes the error detail, which sits on its own line between the introduction and
            /// the retry question.
            /// </summary>
            public static readonly LocalizationString ErrorDuringAssociation =
                LocalizationString.Create(
                    "An error occurred during the association: \n{0} \nTry again?",
                    "Во время привязки произошла ошибка: \n{0} \nПовторить попытку?");
            public static readonly LocalizationString AssociationError =
                LocalizationString.Create(
                    "Association error",
                    "Ошибка привязки");

            /// <summary>
            /// A generic retry question in which {0} is the whole preceding message.
            /// </summary>
            public static readonly LocalizationString TryAgain =
                LocalizationString.Create(
                    "{0} \nTry again?",
                    "{0} \nПовторить попытку?");

            /// <summary>
            /// AssociationButtonNotPressed and AssociationTimeoutWasExceeded differ only in the
            /// reason given: the button was not pressed, or a plain timeout.
            /// </summary>
            public static readonly LocalizationString AssociationButtonNotPressed =
                LocalizationString.Create(
                    "An error occurred while changing the IP address: \nThe timeout was exceeded (the button was not pressed). \nTry again?",
                    "Во время изменения IP-адреса произошла ошибка: \nПревышено время ожидания(кнопка не была нажата). \nПовторить попытку ? ");
            public static readonly LocalizationString AssociationTimeoutWasExceeded =
                LocalizationString.Create(
                    "An error occurred while changing the IP address: \nThe timeout was exceeded. \nTry again?",
                    "Во время изменения IP-адреса произошла ошибка: \nПревышено время ожидания. \nПовторить попытку ? ");
            /// <summary>
            /// NoFreeIP, WaitChangingIP and RetomNotRespond have the same English texts as
            /// NoFreeIPMessage, ChangeIPWait and NoResponceMessage in NewIPAddressWizardPageVM, but
            /// they are kept as separate fields.
            /// </summary>
            public static readonly LocalizationString NoFreeIP =
                LocalizationString.Create(
                    "No free IP addresses were found. \nContact your system administrator for help.",
                    "Не найдено ни одного свободного IP-адреса. \nОбратитесь к сисемному администратору за помощью.");
            public static readonly LocalizationString WaitChangingIP =
                LocalizationString.Create(
                    "Changing the IP-address. Wait.",
                    "Изменение IP-адреса. Подождите.");
            public static readonly LocalizationString RetomNotRespond =
                LocalizationString.Create(
                    "RETOM did not respond to the request.",
                    "РЕТОМ не ответил на запрос.");

        }

        /// <summary>
        /// Texts for the device list: search progress, connection state, association checks and
        /// duplicate entries.
        /// </summary>
        public static class RetomListViewModel
        {
            public static readonly LocalizationString ErrorTitle =
                LocalizationString.Create(
                    "Error",
                    "Ошибка");

            public static readonly LocalizationString SearchingRETOM =
                LocalizationString.Create(
                    "Searching for RETOM.",
                    "Идет поиск РЕТОМа.");

            public static readonly LocalizationString RetomNotRespond =
                LocalizationString.Create(
                    "RETOM does not respond to requests. \nPerhaps the device is turned off or there is no network connection.",
                    "РЕТОМ не отвечает на запросы. \nВозможно прибор выключен или нет сетевого подключения.");

            /// <summary>
            /// Phrased as a yes/no question, like SetWorkingWithoutAssociation below.
            /// </summary>
            public static readonly LocalizationString UnableChangeSettingsDisconnect =
                LocalizationString.Create(
                    "Unable to change settings. To continue operation, disconnect from the device. \nDisconnect?",
                    "Невозможно изменить настройки. Для продолжения работы необходимо разорвать связь с прибором. \nРазорвать связь?");

            public static readonly LocalizationString CommunicationEstablished =
                LocalizationString.Create(
                    "Communication with the device has been established.",
                    "Связь с прибором установлена.");

            public static readonly LocalizationString SetWorkingWithoutAssociation =
                LocalizationString.Create(
                    "The device is not associated with this computer. \nAll the same, choose it working?",
                    "Прибор не привязан к данному компьютеру. \nВсе равно выбрать его рабочим?");

            public static readonly LocalizationString RetomNotAssociated =
                LocalizationString.Create(
                    "RETOM is not associated",
                    "РЕТОМ не привязан");

            /// <summary>
            /// UnableAction and RetomAlreadyAtList both concern a device already in the list. The
            /// first also says that the action cannot be done.
            /// </summary>
            public static readonly LocalizationString UnableAction =
                LocalizationString.Create(
                    "It is not possible to perform an action, RETOM is already on the list.",
                    "Невозможно выполнить действие, РЕТОМ уже имеется в списке.");
            public static readonly LocalizationString RetomAlreadyAtList =
                LocalizationString.Create(
                    "RETOM is already on the list.",
                    "РЕТОМ уже имеется в спиcке.");
        }

        /// <summary>
        /// Texts about hardware support: a caption, and the reasons a configuration or sync mode
        /// cannot be used.
        /// </summary>
        public static class RetomInfoSupport
        {
            public static readonly LocalizationString Title =
                LocalizationString.Create(
                    "Hardware",
                    "Аппаратные средства");
            public static readonly LocalizationString NotSupported =
                LocalizationString.Create(
                    "Startup with the selected hardware configuration is not possible",
                    "Запуск с выбранной конфигурацией аппаратных средств невозможен");
            public static readonly LocalizationString NotSupportedCurrentOutputsGrouping =
                LocalizationString.Create(
                    "Current channel configuration is not supported by this module.",
                    "Конфигурация токовых каналов не поддерживается данным модулем.");
            public static readonly LocalizationString NotSupportedVoltageOutputsGrouping =
                LocalizationString.Create(
                    "Voltage channel configuration is not supported by this module.",
                    "Конфигурация каналов напряжения не поддерживается данным модулем.");

            /// <summary>
            /// The custom grouping texts say that such configurations need expert mode, for current
            /// and voltage channels alike.
            /// </summary>
            public static readonly LocalizationString NotSupportedCustomCurrentOutputsGrouping =
                LocalizationString.Create(
                    "Custom configuration of current channels is only supported in expert mode.",
                    "Пользовательская конфигурация токовых каналов поддерживается только в режиме эксперта.");
            public static readonly LocalizationString NotSupportedCustomVoltageOutputsGrouping =
                LocalizationString.Create(
                    "Custom configuration of voltage channels is only supported in expert mode.",
                    "Пользовательская конфигурация каналов напряжения поддерживается только в режиме эксперта.");

            /// <summary>
            /// NotSupportedSyncRunningMode names one or more devices as the cause, while
            /// NotProgramSupportedSyncRunningMode names the running program.
            /// </summary>
            public static readonly LocalizationString NotSupportedSyncRunningMode =
                LocalizationString.Create(
                    "The selected synchronous operation mode is not supported by one or more devices.",
                    "Выбранный режим синхронной работы не поддерживается одним или несколькими приборами.");
            public static readonly LocalizationString NotProgramSupportedSyncRunningMode =
                LocalizationString.Create(
                    "The selected synchronous operation mode is not supported by the running program.",
                    "Выбранный режим синхронной работы не поддерживается запущенной программой.");

        }

        /// <summary>
        /// Texts for running several devices synchronously: a caption and two questions asked
        /// before running starts.
        /// </summary>
        public static class Sync
        {
            public static readonly LocalizationString Title =
                LocalizationString.Create(
                    "Synchronous operation of devices",
                    "Синхронная работа приборов");

            /// <summary>
            /// Both questions quote the network synchronization startup mode and end with a
            /// continue question after a blank line.
            /// </summary>
            public static readonly LocalizationString ConfirmPowerNetworkSync =
                LocalizationString.Create(
                    "The startup mode selected is \"Network Synchronization\".\nThe synchronization mode set in the hardware will be ignored.\n\n Do you want to continue?",
                    "Выбран режим запуска \"Синхронизация с сетью\".\nРежим синхронизации, заданный в аппаратных средствах, будет проигнорирован.\n\n Продолжить выдачу?");

            public static readonly LocalizationString RetomNonSupportPowerNetworkSync =
                LocalizationString.Create(
                    "The startup mode \"Synchronized with Network\" is selected.\nThe mode is not supported by one or more devices.\n\n Do you want to continue?",
                    "Выбран режим запуска \"Синхронизация с сетью\".\nРежим не поддерживается одним или несколькими приборами.\n\n Продолжить выдачу?");
        }


    }
}
