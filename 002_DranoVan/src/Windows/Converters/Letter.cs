/*
 * Text case choice: unchanged, lower case or upper case; Original is the default.
 */
namespace DranoVan.Windows.Converters
{
    public enum Letter
    {
        Original,
        Lower,
        Upper
    }
}
