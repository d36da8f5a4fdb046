/*
 * Six orientations: center, the four sides, or a separate window.
 */
namespace DranoVan.DockingControl
{
    public enum DockingOrientationEnum
    {
        Center,
        Left,
        Top,
        Right,
        Bottom,
        Window
    }
}
