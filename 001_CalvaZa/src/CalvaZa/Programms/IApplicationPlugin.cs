using System;
using System.Globalization;

namespace CalvaZa.Programms
{
    /// <summary>
    /// The identity of a program, exported by it for the splash screen and the About box.
    /// </summary>
    public interface IApplicationPlugin
    {
        object ApplicationIcon { get; }

        object ApplicationTitle { get; }

        Version ApplicationVersionInformation { get; }

        CultureInfo ApplicationCulture { get; set; }
    }
}
