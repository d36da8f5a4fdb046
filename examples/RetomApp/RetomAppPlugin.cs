using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using CalvaZa.Programms;

namespace RetomApp
{
    /// <summary>
    /// The program's identity: the splash screen and the About box take its title, icon, version
    /// and culture; ProgrammUID reads its UID and program type from the metadata.
    /// </summary>
    [Export(typeof(IApplicationPlugin))]
    [ExportMetadata("ProgrammUID", ProgrammUID.SpecialProgrammFreeMin)]
    [ExportMetadata("ProgrammType", ApplicationPluginConstants.ProgrammType.Special)]
    public class RetomAppPlugin : IApplicationPlugin
    {
        public object ApplicationIcon => Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location);

        public object ApplicationTitle => "RetomApp";

        public Version ApplicationVersionInformation => Assembly.GetExecutingAssembly().GetName().Version;

        public CultureInfo ApplicationCulture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
