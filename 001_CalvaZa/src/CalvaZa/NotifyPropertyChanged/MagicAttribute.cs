using System;

namespace CalvaZa.NotifyPropertyChanged
{
    /// <summary>
    /// Marks a class whose properties report their changes, or one such property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, Inherited = true)]
    public class MagicAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a property or class that reports its changes itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class NoMagicAttribute : Attribute
    {
    }
}
