using System;
using RetDriver.Info.Base;

namespace DranoVan.Tools
{
    /// <summary>
    /// Which found devices the program can work with.
    /// </summary>
    public static class CheckRetom
    {
        /// <summary>
        /// True for every known device type; an undefined or unknown type cannot be worked with.
        /// </summary>
        public static bool IsRetomWork(RetomTypeEnum type)
        {
            return type != RetomTypeEnum.UNDEFINED && Enum.IsDefined(typeof(RetomTypeEnum), type);
        }
    }
}
