using System;

namespace CalvaZa.Tools.SettingsProvider
{
    /// <summary>
    /// Saves a settings property or node in the settings file shared by all programs
    /// (<c>IsGlobal</c> true) or in the program's own file (false).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true)]
    public class GlobalSettingsAttribute : Attribute
    {
        public GlobalSettingsAttribute() : this(true) { }

        public GlobalSettingsAttribute(bool isGlobal)
        {
            IsGlobal = isGlobal;
        }

        public bool IsGlobal { get; set; }
    }
}
