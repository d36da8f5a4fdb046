using IEC61850.Client;
using IEC61850.Common;
using IEC61850Types = IEC61850.Common.Types;

namespace DranoVan.IecExplorer
{
    /// <summary>
    /// Empty placeholder type with no members.
    /// </summary>
    public class IecNode
    {
        public IecNode()
        {
        }
    }
}
