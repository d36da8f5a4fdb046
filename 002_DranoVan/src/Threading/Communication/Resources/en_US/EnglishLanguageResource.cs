namespace DranoVan.Threading.Communication.Resources.en_US
{
    /// <summary>
    /// Класс описывающий свойства ресурса на английском языке
    /// </summary>
    class EnglishLanguageResource : ILanguageResource
    {
        /// <summary>
        /// возвращает заголовок сообщения при ошибке установки настроек Parm3
        /// </summary>
        public string SetRetomConfigCommand_ErrorTitle
        {
            // English counterpart of the Russian title. GetResource returns this class only for
            // the "en-US" culture.
            get { return "Error transmitting device settings."; }
        }

        /// <summary>
        /// возвращает заголовок сообщения сообщает, что текущая программа не является мастером
        /// </summary>
        public string SetRetomConfigCommand_IsNotMaster
        {
            // Counterpart of the Russian refusal text for a program that is not master.
            get { return "Hardware Transfer Error: Another program launched."; }
        }
        
    }
}
