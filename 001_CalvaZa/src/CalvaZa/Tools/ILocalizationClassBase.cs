namespace CalvaZa.Tools
{
    /// <summary>
    /// A partner that is told when the UI language changes.
    /// </summary>
    public interface ILocalizationClassBase
    {
        void SetLocalization(string language);
    }
}
