using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DranoVan.DockingControl
{
    /// <summary>
    /// Marks a property whose local value the docking controls write into the saved layout.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class XmlSerializableAttribute : Attribute
    {
    }

    public static class XmlSerializableExtension
    {
        /// <summary>
        /// True when the public property of that name on the owner type (the object's own type when
        /// none is given) carries <see cref="XmlSerializableAttribute"/>.
        /// </summary>
        public static bool IsSerialize(this DependencyObject obj, string propertyName, Type ownerType = null)
        {
            return (ownerType ?? obj.GetType()).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Any(p => p.Name == propertyName && p.IsDefined(typeof(XmlSerializableAttribute), true));
        }
    }
}
