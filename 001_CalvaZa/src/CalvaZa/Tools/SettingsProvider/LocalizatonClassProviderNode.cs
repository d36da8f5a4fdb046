namespace CalvaZa.Tools.SettingsProvider
{
    /// <summary>
    /// The UI language, shared by all programs.
    /// </summary>
    public class LocalizatonClassProviderNode : SettingsProviderNode
    {
        [GlobalSettings]
        public string Language { get; set; }
    }
}
