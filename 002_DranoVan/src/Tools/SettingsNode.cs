using System.Collections.Generic;
using CalvaZa.NotifyPropertyChanged;

namespace DranoVan.Tools
{
    /// <summary>
    /// A settings object that keeps its values by key, separately for each settings type; SaveNode
    /// puts the object's values in, LoadNode takes them back.
    /// </summary>
    public abstract class SettingsNode : PropertyChangedBase
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        protected SettingsNode(SettingsTypeEnum settingsType)
        {
            SettingsType = settingsType;
        }

        public SettingsTypeEnum SettingsType { get; }

        public abstract void SaveNode();

        public abstract bool LoadNode();

        /// <summary>
        /// A value of type None is not kept.
        /// </summary>
        protected void SaveValue<T>(T value, string key, SettingsTypeEnum type)
        {
            if (type != SettingsTypeEnum.None)
                _values[type + "." + key] = value;
        }

        /// <summary>
        /// Gives the kept value, or the default and clears isLoaded when there is none.
        /// </summary>
        protected T LoadValue<T>(string key, SettingsTypeEnum type, T defaultValue, ref bool isLoaded)
        {
            if (_values.TryGetValue(type + "." + key, out object value) && value is T)
                return (T)value;
            isLoaded = false;
            return defaultValue;
        }
    }
}
