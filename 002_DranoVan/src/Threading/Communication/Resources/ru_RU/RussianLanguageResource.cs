namespace DranoVan.Threading.Communication.Resources.ru_RU
{
    /// <summary>
    /// Класс описывающий свойства ресурса на русском языке
    /// </summary>
    class RussianLanguageResource : ILanguageResource
    {
        /// <summary>
        /// возвращает заголовок сообщения при ошибке установки настроек Parm3
        /// </summary>
        public string SetRetomConfigCommand_ErrorTitle
        {
            // Title for a failed settings transfer. Keep this class in step with the English one,
            // since both implement ILanguageResource.
            get { return "Ошибка передачи настроек."; }
        }

        /// <summary>
        /// возвращает заголовок сообщения сообщает, что текущая программа не является мастером
        /// </summary>
        public string SetRetomConfigCommand_IsNotMaster
        {
            // Shown when another program holds the instrument and this one is refused.
            get { return "Ошибка доступа к прибору: прибор используется другой программой. Закройте другие программы и повторите попытку."; }
        }
    }

}
