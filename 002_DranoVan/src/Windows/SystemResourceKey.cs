/*
 * Resource keys identified by a SystemResourceKeyID value. Instances compare, hash and print by
 * that id alone, and report no assembly. The static properties hand out SystemThemeKey objects
 * created on first use, one cached per style id, so repeated lookups of the same style return the
 * same key object.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace DranoVan.Windows
{
    internal class SystemResourceKey : ResourceKey
    {
        #region Assembly

        public override Assembly Assembly
        {
            get
            {
                // This class always returns null for assembly.
                return null;
            }
        }

        #endregion


        #region Operations

        /// <summary>
        /// Indicates whether this instance is equivalent to the specified object.
        /// </summary>
        /// <param name="o">An object to compare to this instance.</param>
        /// <returns>true if o is equivalent to this instance; otherwise, false.</returns>
        public override bool Equals(object o)
        {
            // Only another SystemResourceKey can be equal; a SystemThemeKey with the same id is a
            // different type and compares false.
            SystemResourceKey keyCompare = o as SystemResourceKey;
            if (keyCompare != null)
            {
                return keyCompare._id == _id;
            }
            return false;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // The enum's numeric value is the hash, so keys that are equal by id also hash alike,
            // as dictionary lookups need.
            return (int)_id;
        }

        /// <summary>
        /// Provides a string representation of the object.
        /// </summary>
        /// <returns>A string representation of the object.</returns>
        public override string ToString()
        {
            // Prints the enum member's name, or the number if the value has no named member.
            return _id.ToString();
        }

        #endregion

        #region Internal Properties

        // Resource keys used internally in system styles.
        internal static ResourceKey ControlMouseOnFocusStyleKey
        {
            get
            {
                // Created on first access and reused afterwards. There is no lock, so two threads
                // racing here may each build a key; SystemThemeKey compares by id, so both keys
                // still match the same resource entry.
                if (_cacheControlMouseOnFocusStyle == null)
                {
                    _cacheControlMouseOnFocusStyle = new SystemThemeKey(SystemResourceKeyID.ControlMouseOnFocusStyle);
                }
                return _cacheControlMouseOnFocusStyle;
            }
        }

        /// <summary>
        /// Same lazy pattern as above, with its own cache field.
        /// </summary>
        internal static ResourceKey TextBoxValidOnFocusStyleKey
        {
            get
            {
                if (_cacheTextBoxValidOnFocusStyle == null)
                {
                    _cacheTextBoxValidOnFocusStyle = new SystemThemeKey(SystemResourceKeyID.TextBoxValidOnFocusStyle);
                }
                return _cacheTextBoxValidOnFocusStyle;
            }
        }

        internal static ResourceKey ToolBarMenuFileStyleKey
        {
            get
            {
                if (_cacheToolBarMenuFileStyle == null)
                {
                    _cacheToolBarMenuFileStyle = new SystemThemeKey(SystemResourceKeyID.ToolBarMenuFileStyle);
                }
                return _cacheToolBarMenuFileStyle;
            }
        }

        internal static ResourceKey ToolBarMenuTestStyleKey
        {
            get
            {
                if (_cacheToolBarMenuTestStyle == null)
                {
                    _cacheToolBarMenuTestStyle = new SystemThemeKey(SystemResourceKeyID.ToolBarMenuTestStyle);
                }
                return _cacheToolBarMenuTestStyle;
            }
        }

        internal static ResourceKey ToolBarMenuOptionsStyleKey
        {
            get
            {
                if (_cacheToolBarMenuOptionsStyle == null)
                {
                    _cacheToolBarMenuOptionsStyle = new SystemThemeKey(SystemResourceKeyID.ToolBarMenuOptionsStyle);
                }
                return _cacheToolBarMenuOptionsStyle;
            }
        }

        internal static ResourceKey ToolBarMenuHelpStyleKey
        {
            get
            {
                if (_cacheToolBarMenuHelpStyle == null)
                {
                    _cacheToolBarMenuHelpStyle = new SystemThemeKey(SystemResourceKeyID.ToolBarMenuHelpStyle);
                }
                return _cacheToolBarMenuHelpStyle;
            }
        }

        internal static ResourceKey ToolBarMenuToolsStyleKey
        {
            get
            {
                if (_cacheToolBarMenuToolsStyle == null)
                {
                    _cacheToolBarMenuToolsStyle = new SystemThemeKey(SystemResourceKeyID.ToolBarMenuToolsStyle);
                }
                return _cacheToolBarMenuToolsStyle;
            }
        }

        #endregion

        #region Private Data

        /// <summary>
        /// The identity that Equals, GetHashCode and ToString all use.
        /// </summary>
        private SystemResourceKeyID _id;

        /// <summary>
        /// One cache field per static key property; each is filled on that property's first read
        /// and then returned unchanged.
        /// </summary>
        private static SystemThemeKey _cacheControlMouseOnFocusStyle;
        private static SystemThemeKey _cacheTextBoxValidOnFocusStyle;
        private static SystemThemeKey _cacheToolBarMenuFileStyle;
        private static SystemThemeKey _cacheToolBarMenuTestStyle;
        private static SystemThemeKey _cacheToolBarMenuOptionsStyle;
        private static SystemThemeKey _cacheToolBarMenuHelpStyle;
        private static SystemThemeKey _cacheToolBarMenuToolsStyle;

        #endregion
    }
}
