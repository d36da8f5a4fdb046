namespace DranoVan.Threading.Communication.Resources
{
    /// <summary>
    /// This shares its name with the internal ILanguageResource in DranoVan.Windows.Resources;
    /// only the namespace tells them apart.
    /// </summary>
    public interface ILanguageResource
    {
        /// <summary>
        /// Выдает текст сообщения заголовка ошибки нет прав мастера
        /// </summary>
        string SetRetomConfigCommand_ErrorTitle { get; }
        /// <summary>
        /// Выдает текст сообщения об ошибки - не мастер.
        /// </summary>
        string SetRetomConfigCommand_IsNotMaster { get; }
    }
}
