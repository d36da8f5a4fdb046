using DranoVan.Windows.Resources;

namespace DranoVan.Language
{
    /// <summary>
    /// Status words of the log and report lines, in the program's language.
    /// </summary>
    public static class ReportLanguageManager
    {
        public static string Error => LanguageResource.GetResource(null).Error_Title;

        public static string OK => "OK";
    }
}
