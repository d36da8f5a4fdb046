using System;
using System.Windows.Data;
using DranoVan.Windows.Base;

namespace DranoVan.Windows.Converters
{
    /// <summary>
    /// Has the same members as ICase in DranoVan.Windows.Base but is a different type, so the
    /// two cannot be used in place of each other.
    /// </summary>
    public interface ICase
    {
        object Key { get; set; }
        object Value { get; set; }
        Type KeyType { get; set; }
    }

    public interface ISwitchConverter : IValueConverter
    {
        CaseSet Cases { get; }
        object Default { get; set; }
        bool TypeMode { get; set; }
    }
}
