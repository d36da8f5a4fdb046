using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using DranoVan.Tools;
using CalvaZa.Tools;
using System.Diagnostics;

namespace DranoVan.Windows
{
    /// <summary>
    /// Resource key that reports PresentationFramework as its assembly and is compared by id only.
    /// </summary>
    internal class SystemThemeKey : ResourceKey
    {
        internal SystemThemeKey(SystemResourceKeyID id)
        {
            _id = id;

            // Checked in debug builds only: the id must lie from 6 to 12, which is seven values,
            // one for each cached style key.
            Debug.Assert((int)id > 5
                    && (int)id < 13);
        }

        /// <summary>
        /// Assembly that defines the resource.
        /// </summary>
        public override Assembly Assembly
        {
            get
            {
                // Looked up once and stored in a static shared by all keys.
                if (_presentationFrameworkAssembly == null)
                {
                    _presentationFrameworkAssembly = typeof(FrameworkElement).Assembly;
                }

                return _presentationFrameworkAssembly;
            }
        }

        /// <summary>
        /// Indicates whether this instance is equivalent to the specified object.
        /// </summary>
        /// <param name="o">An object to compare to this instance.</param>
        /// <returns>true if o is equivalent to this instance; otherwise, false.</returns>
        public override bool Equals(object o)
        {
            SystemThemeKey keyCompare = o as SystemThemeKey;
            if (keyCompare != null)
            {
                // Keys with the same id are equal even when they are separate instances.
                return (keyCompare._id == _id);
            }
            return false;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // The hash is the numeric id, so id 6 hashes to 6.
            return (int)_id;
        }

        /// <summary>
        /// Provides a string representation of the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            return _id.ToString();
        }

        #region Private Properties

        internal SystemResourceKeyID InternalKey
        {
            get { return _id; }
        }

        #endregion Private Properties


        #region Private Data

        private readonly SystemResourceKeyID _id;
        private static Assembly _presentationFrameworkAssembly;

        #endregion Private Data
    }
}
