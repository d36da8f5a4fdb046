using System;

namespace CalvaZa.NotifyPropertyChanged
{
    /// <summary>
    /// Marks a class whose properties report their changes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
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
