using System.Collections.Generic;

namespace DranoVan.Windows.Base
{
    /// <summary>
    /// A collection of templates
    /// </summary>
    public class TemplateCollection : List<Template>
    {
    }
}
