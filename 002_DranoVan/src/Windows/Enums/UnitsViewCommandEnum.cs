/*
 * Four unit view modes; Secondary is 0 and so is the default value.
 */
namespace DranoVan.Windows.Enums
{
    public enum UnitsViewCommandEnum
    {
        Secondary,
        Primary,
        Absolute,
        Relative
    }
}
