/*
 * Declares an empty node type with only a parameterless constructor.
 */
namespace DranoVan.IecExplorer
{
    public class IecNode
    {
        public IecNode()
        {
        }
    }
}
