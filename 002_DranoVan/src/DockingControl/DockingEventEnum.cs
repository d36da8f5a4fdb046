/*
 * Six docking targets: center, the four sides, or a separate window.
 */
namespace DranoVan.DockingControl
{
    public enum DockingEventEnum
    {
        Center,
        Left,
        Top,
        Right,
        Bottom,
        Window
    }
}
