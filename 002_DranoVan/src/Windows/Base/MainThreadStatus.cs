/*
 * Run state of the main thread; Stoped is 0, the default value.
 */
namespace DranoVan.Windows.Base
{
    public enum MainThreadStatus
    {
        Stoped,
        Runing,
        Paused
    }
}
